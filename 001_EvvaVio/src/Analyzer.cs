/*
 * Gives callers entry points to the template matcher: each Apply call builds a new Legwork and
 * matches a whole document or a single page against the schematics. Fetch reads the text at a
 * given location and returns the longest value found there, or null if there is none.
 */
using System.Linq;
using EvvaVio.Controllers;
using SelreFen;
using SelreFen.Models.SearchRelationTypes;
using BrireRex.Basic;
using BrireRex.Binder.OCR;
using BrireRex.Binder.Output;

namespace EvvaVio
{
    public class Analyzer
    {
        public BrireRex.Binder.Output.Document Apply(Schematics schematics, BrireRex.Binder.OCR.Document document)
        {
            return new Legwork().Match(schematics, document);
        }
        public BrireRex.Binder.Output.Page Apply(Schematics schematics, BrireRex.Binder.OCR.Page page)
        {
            return new Legwork().Match(schematics, page);
        }
        public string Fetch(BrireRex.Binder.OCR.Page page, Location location)
        {
            var elements = Controllers.LegworkMethods.Position.Search(page, location);

            if(elements != null)
            {
                var largestHypothesis = elements.OrderByDescending(h => h.Value.Length).FirstOrDefault();
                return largestHypothesis?.Value;
            }
            return null;
        }
    }
}
