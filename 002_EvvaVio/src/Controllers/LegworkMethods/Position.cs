/*
 * Gathers the OCR words inside a rectangle and returns them as one hypothesis whose text is the
 * words joined by spaces, whose location is their bounding box and whose quality is their mean
 * quality rounded by Convert.ToInt32.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvvaVio.Controllers.LegworkMethods.Options;
using EvvaVio.Models;
using EvvaVio.Tools;
using BrireRex.Basic;
using BrireRex.Binder.OCR;
using SelreFen.Models;

namespace EvvaVio.Controllers.LegworkMethods
{
    internal class Position
    {
        public static List<Hypothesis> Search(Page page, Location limit)
        {
            // Each side of limit set to -1 leaves that side unbounded; this query sits outside the
            // try, so its exceptions reach the caller.
            List<Word> words = page
            .Areas
         .SelectMany(areas => areas.Paragraphes,
                     (areas, paragraphes) => new { areas, paragraphes })
         .SelectMany(a => a.paragraphes.Lines, (a, lines) => new { a, lines })
         .SelectMany(a => a.lines.Words, (a, word) => new { a, word })
         .Where(a =>
             a.word != null &&
             (a.word.Location.Top >= limit.Top || limit.Top == -1) &&
             (a.word.Location.Bottom <= limit.Bottom || limit.Bottom == -1) &&
             (a.word.Location.Right <= limit.Right || limit.Right == -1) &&
             (a.word.Location.Left >= limit.Left || limit.Left == -1)
         )
         .Select(a => a.word).ToList();

            try
            {
                List<Hypothesis> hypotheses = new List<Hypothesis>();
                // Min and Max throw when no word matched, which the catch turns into an empty
                // list.
                hypotheses.Add(new Hypothesis(string.Join(" ", words.Select(word => word.Text).ToArray()), new Location(words.Select(word => word.Location.Top).Min(), words.Select(word => word.Location.Right).Max(), words.Select(word => word.Location.Bottom).Max(), words.Select(word => word.Location.Left).Min()), Convert.ToInt32(words.Select(word => word.Quality).Average())));
                return hypotheses;
            }
            catch
            {
                return new List<Hypothesis>();
            }
        }
    }
}
