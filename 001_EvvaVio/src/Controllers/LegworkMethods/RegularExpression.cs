/*
 * Finds OCR words inside a limit whose text matches a regular expression, returning each as a
 * hypothesis that carries only the matched part. Search maps the case and whitespace flags to
 * RegexOptions. It then asks get for matches with strict left false and, if that finds nothing,
 * once more with strict set to true. get filters and orders the candidate words and rewrites each
 * word's text to the whole match. An empty list means neither pass matched.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using SelreFen.Models;
using System.Collections.Generic;
using EvvaVio.Models;
using BrireRex.Binder.OCR;
using BrireRex.Basic;


namespace EvvaVio.Controllers.LegworkMethods
{
    class RegularExpression
    {
        public static List<Hypothesis> Search(string pattern, Page page, Location Limit, SearchOptions options)
        {
            List<Hypothesis> result = new List<Hypothesis>();

            RegexOptions regexOptions;

            // ExplicitCapture is added only when at least one flag is set, so with both flags off,
            // unnamed groups still capture.
            if (options.IgnoreCase && options.IgnorePatternWhitespace)
                regexOptions = RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.IgnorePatternWhitespace;

            else if (options.IgnoreCase)
                regexOptions = RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture;

            else if (options.IgnorePatternWhitespace)
                regexOptions = RegexOptions.ExplicitCapture | RegexOptions.IgnorePatternWhitespace;

            else
                regexOptions = RegexOptions.None;

            var selectedWords = get(pattern, page, Limit, options, regexOptions);

            // The strict pass runs only as a fallback, and its words replace the empty first
            // result.
            if (selectedWords.Count == 0)
                selectedWords = get(pattern, page, Limit, options, regexOptions, true);

            if (selectedWords.Count == 0)
                return result;

            foreach (var word in selectedWords)
            {
                result.Add(new Hypothesis(word.Text, word.Location, word.Quality));
            }

            return result;
        }

        /// <summary>
        /// Keeps words within the limit (a side of -1 is open) that are not blank and whose trimmed
        /// text, or whose text with all spaces removed, matches. Length bounds of 0 are ignored,
        /// and the bounds use the untrimmed text. The longest texts come first.
        /// </summary>
        private static List<Word> get(string pattern, Page page, Location limit, SearchOptions options, RegexOptions regexOptions, bool strict = false)
        {
            var selectedWords = (from areas in page.Areas
                                 from paragraphes in areas.Paragraphes
                                 from lines in paragraphes.Lines
                                 from word in lines.All(strict)
                                 where word is not null &&
                                    (word.Location.Top >= limit.Top || limit.Top == -1) &&
                                    (word.Location.Bottom <= limit.Bottom || limit.Bottom == -1) &&
                                    (word.Location.Right <= limit.Right || limit.Right == -1) &&
                                    (word.Location.Left >= limit.Left || limit.Left == -1) &&
                                    word.Text.Trim() != string.Empty &&
                                    (Regex.IsMatch(word.Text.Trim(), pattern, regexOptions) ||  // Com espaços
                                    Regex.IsMatch(word.Text.Replace(" ", string.Empty).Trim(), pattern, regexOptions)) && // Sem espaços Ex: "99,99"
                                    (options.MinLength == 0 || word.Text.Length >= options.MinLength) &&
                                    (options.MaxLength == 0 || word.Text.Length <= options.MaxLength)
                                 orderby word.Text.Length descending
                                 select word
                                 ).ToList();

            if (selectedWords.Count > 0)
            {
                // Assert Results
                selectedWords.ForEach(x => 
                {
                    bool a = Regex.IsMatch(x.Text.Replace(" ", string.Empty).Trim(), pattern, regexOptions);
                    bool b = Regex.IsMatch(x.Text.Trim(), pattern, regexOptions);

                    GroupCollection TestGroups1 = Regex.Match(x.Text.Trim(), pattern, regexOptions).Groups;
                    GroupCollection TestGroups2 = Regex.Match(x.Text.Replace(" ", string.Empty).Trim(), pattern, regexOptions).Groups;

                    GroupCollection TestGroups1IgnoreCase = Regex.Match(x.Text.Trim(), pattern, RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture).Groups;
                });
            }


            var result = new List<Word>();

            // Each kept word becomes a new Word with the same index, quality and location, and its
            // text is replaced by the whole match. The match comes from the trimmed text when that
            // matches, otherwise from the space-free text. For example, with pattern \d+,\d\d the
            // text "99, 99" fails as is but yields "99,99" without spaces.
            selectedWords.ForEach(word => 
            { 
                if (Regex.IsMatch(word.Text.Trim(), pattern, regexOptions))
                    result.Add(new Word(
                        word.Index,
                        word.Quality,
                        word.Location,
                        Regex.Match(word.Text.Trim(), pattern, regexOptions).Groups[0].Value)
                        );
                
                else if (Regex.IsMatch(word.Text.Replace(" ", string.Empty).Trim(), pattern, regexOptions))
                    result.Add(new Word(
                        word.Index,
                        word.Quality, 
                        word.Location,
                        Regex.Match(word.Text.Replace(" ", string.Empty).Trim(), pattern, regexOptions).Groups[0].Value)
                        );
                });

            return result;
        }
    }

    /// <summary>
    /// Holds a left and a right bound, each set by the constructor.
    /// </summary>
    class Limits
    {
        public double Left;
        public double Right;
       
        public Limits(double l, double r)
        {
            Left = l;
            Right = r;
        }
    }
}
