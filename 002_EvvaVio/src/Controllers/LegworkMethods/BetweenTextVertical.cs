/*
 * Collects OCR words lying vertically between two anchors and horizontally inside options.Rect,
 * and joins them in page order into one hypothesis with a zero location and the truncated mean
 * word quality; a length bound of 0 means unbounded.
 */
using System;
using System.Linq;
using EvvaVio.Models;
using BrireRex.Basic;
using BrireRex.Binder.OCR;
using SelreFen.Models;

namespace EvvaVio.Controllers.LegworkMethods
{
    class BetweenTextVertical
    {
        public static Hypothesis Search(Page page, Location limitA, Location limitB, SearchOptions options)
        {
            double limitAOffset = (limitA.Bottom - limitA.Top) / 2;
            double limitBOffset = (limitB.Bottom - limitB.Top) / 2;
            try
            {
                // The vertical test uses fixed 40-unit margins, strict on both sides: with
                // limitA.Top 100 and limitB.Bottom 500 a word must start below 140 and end above
                // 460.
                var words = page
              .Areas
           .SelectMany(areas => areas.Paragraphes,
                       (areas, paragraphes) => new { areas, paragraphes })
           .SelectMany(a => a.paragraphes.Lines, (a, lines) => new { a, lines })
           .SelectMany(a => a.lines.Words, (a, word) => new { a, word })
           .Where(a =>
               a.word != null
               && a.word.Location.Top > limitA.Top + 40
               && a.word.Location.Bottom < limitB.Bottom - 40
               && a.word.Location.Left > options.Rect.Left
               && a.word.Location.Right < options.Rect.Right
               && (options.MinLength == 0 || a.word.Text.Length >= options.MinLength)
               && (options.MaxLength == 0 || a.word.Text.Length <= options.MaxLength)
        )
        .Select(a => a.word).ToList();


             


                // With no matching word Average throws and the method returns null.
                Hypothesis hypothesis = new Hypothesis("", new Location("0;0;0;0"), (int)words.Average(r => r.Quality));
                foreach (Word word in words)
                {
                    hypothesis.Value = hypothesis.Value + " " + word.Text;
                }
                hypothesis.Value = hypothesis.Value.TrimStart();
                return hypothesis;
            }
            catch
            {
                return null;
            }
        }
    }
}
