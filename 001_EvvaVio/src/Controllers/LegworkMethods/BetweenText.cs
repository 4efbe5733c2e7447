/*
 * Collects the OCR words of a page that lie between two anchor locations and joins them into one
 * hypothesis, averaging the words' quality. Two layouts are handled. When the anchors share a
 * line, a word must sit wholly between them. When they are on different lines, a word may follow
 * the first anchor or come before the second. Any failure, including finding no word, yields null.
 */
using System;
using System.Linq;
using SelreFen.Models;
using EvvaVio.Models;
using BrireRex.Binder.OCR;
using BrireRex.Basic;


namespace EvvaVio.Controllers.LegworkMethods
{
    class BetweenText
    {
        
        public static Hypothesis Search(Page page, Location limitA, Location limitB, SearchOptions options)
        {
            // Half of each anchor's height widens its vertical band in the next-line case, so an
            // anchor spanning 100 to 120 accepts words from 90 to 130.
            var limitAOffset = (limitA.Bottom - limitA.Top) / 2;
            var limitBOffset = (limitB.Bottom - limitB.Top) / 2;

            try
            {
                // Words keep page order (area, paragraph, line, word). A B anchor with a Top of -1
                // counts as lying below A, and a MinLength or MaxLength of 0 sets no bound.
                var words = (from areas in page.Areas
                             from paragraphes in areas.Paragraphes
                             from lines in paragraphes.Lines
                             from word in lines.Words
                             where word is not null &&
                             ((limitA.Top == limitB.Top && limitA.Bottom == limitB.Bottom) &&  // Same Line
                             (  word.Location.Left >= limitA.Right && word.Location.Right <= limitB.Left &&  // Word Total Insinde
                                word.Location.Top >= limitA.Top && word.Location.Bottom <= limitA.Bottom)

                             || ((limitA.Bottom <= limitB.Top || limitB.Top == -1) && // Next Line
                                ((word.Location.Left > limitA.Right &&
                                word.Location.Top >= (limitA.Top - limitAOffset) &&
                                word.Location.Bottom <= (limitA.Bottom + limitAOffset))

                                || (word.Location.Right <= limitB.Left &&
                                word.Location.Top >= (limitB.Top - limitBOffset) &&
                                word.Location.Bottom <= (limitB.Bottom + limitBOffset)))))

                             && (options.MinLength ==  0 || word.Text.Length >= options.MinLength) &&
                             (options.MaxLength ==  0 || word.Text.Length <= options.MaxLength)
                             select word).ToList();

                // Average throws on an empty list, which the catch turns into null, and the cast
                // drops any fraction of the mean quality.
                Hypothesis result = new Hypothesis(string.Empty, new Location("0;0;0;0"), (int)words.Average(r => r.Quality));
                foreach (var word in words)
                    result.Value = $"{result.Value} {word.Text}";

                result.Value = result.Value.TrimStart();

                return result;

            }
            catch
            {
                return null;
            }
        }
    }
}
