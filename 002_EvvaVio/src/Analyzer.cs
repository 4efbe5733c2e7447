/*
 * Public entry point. Each Apply call matches a template against a document or a page with a new
 * Legwork, and Fetch returns the text read inside a given page location.
 */
using System.Linq;
using BrireRex;
using BrireRex.Basic;
using OCR = BrireRex.Binder.OCR;
using Output = BrireRex.Binder.Output;
using SelreFen;
using EvvaVio.Controllers;

namespace EvvaVio
{
    public class Analyzer
    {
        public Output.Document Apply(Schematics schematics, OCR.Document document)
        {
            return new Legwork().Match(schematics, document);
        }

        public Output.Page Apply(Schematics schematics, OCR.Page page)
        {
            return new Legwork().Match(schematics, page);
        }

        public string Fetch(OCR.Page page, Location location)
        {
            
                var result = Controllers.LegworkMethods.Position.Search(page, location);

                // Keeps the longest matched text, or gives null when nothing matched.
                return result?.OrderByDescending(h => h.Value.Length).FirstOrDefault()?.Value;
        }
    }
}
