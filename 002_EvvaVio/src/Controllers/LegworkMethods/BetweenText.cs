/*
 * Collects the OCR words lying between two anchor locations and joins them, in page order, into
 * one hypothesis whose quality is the truncated mean word quality and whose location is zero.
 */
using System;
using System.Linq;
using EvvaVio.Models;
using EvvaVio.Tools;
using SelreFen.Models;
using BrireRex.Binder.OCR;
using BrireRex.Basic;

namespace EvvaVio.Controllers.LegworkMethods
{
    class BetweenText
    {

        public static Hypothesis Search(Page page, Location limitA, Location limitB, SearchOptions options)
        {
            // Half an anchor's height widens its band: Top 100 and Bottom 140 give 20, so words
            // from 80 to 160 count.
            double limitAOffset = (limitA.Bottom - limitA.Top) / 2;
            double limitBOffset = (limitB.Bottom - limitB.Top) / 2;

            try
            {
                // A word passes if both anchors share a line and it sits between them on that
                // line, or, when limitA ends above limitB or limitB.Top is -1, if it starts right
                // of limitA or ends left of limitB within that anchor's widened band; a length
                // bound of 0 is off.
                var words = page
                  .Areas
               .SelectMany(areas => areas.Paragraphes,
                           (areas, paragraphes) => new { areas, paragraphes })
               .SelectMany(a => a.paragraphes.Lines, (a, lines) => new { a, lines })
               .SelectMany(a => a.lines.Words, (a, word) => new { a, word })
               .Where(a =>
                   a.word != null &&
                   (
                   // Mismo Geolocalizador:
                   (limitA.Top == limitB.Top && limitA.Bottom == limitB.Bottom && a.word.Location.Left >= limitA.Right && a.word.Location.Right <= limitB.Left && a.word.Location.Top >= limitA.Top && a.word.Location.Bottom <= limitA.Bottom) ||
                   // Entre 2 geolocalizadores con margenes de error:
                   ((limitA.Bottom <= limitB.Top || limitB.Top == -1) &&
                   (a.word.Location.Left > limitA.Right && a.word.Location.Top >= (limitA.Top - limitAOffset) && a.word.Location.Bottom <= (limitA.Bottom + limitAOffset))) ||
                   ((limitA.Bottom <= limitB.Top || limitB.Top == -1) &&
                   (a.word.Location.Right <= limitB.Left && a.word.Location.Top >= (limitB.Top - limitBOffset) && a.word.Location.Bottom <= (limitB.Bottom + limitBOffset)))
                )
                && (options.MinLength==0 || a.word.Text.Length >= options.MinLength)
                && (options.MaxLength==0 || a.word.Text.Length <= options.MaxLength)
            )
            .Select(a => a.word).ToList();


                // Average throws when nothing matched, so the catch then returns null.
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
