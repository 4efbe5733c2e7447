/*
 * Gathers every OCR word inside a rectangular limit and merges them into one hypothesis. Its text
 * is the words joined by single spaces in page order, its location bounds all of them, and its
 * quality is their average rounded to an integer.
 */
using System;
using System.Linq;
using SelreFen.Models;
using System.Collections.Generic;
using EvvaVio.Models;
using BrireRex.Binder.OCR;
using BrireRex.Basic;


namespace EvvaVio.Controllers.LegworkMethods
{
    class Position
    {
        public static List<Hypothesis> Search(Page page, Location limit)
        {
            // A limit side of -1 leaves that side open, so a limit of all -1 selects every word on
            // the page.
            var selectedWords = (from areas in page.Areas
                         from paragraphes in areas.Paragraphes
                         from lines in paragraphes.Lines
                         from word in lines.Words
                         where word is not null &&
                            (word.Location.Top >= limit.Top || limit.Top == -1) &&
                            (word.Location.Bottom <= limit.Bottom || limit.Bottom == -1) &&
                            (word.Location.Right <= limit.Right || limit.Right == -1) &&
                            (word.Location.Left >= limit.Left || limit.Left == -1)
                            select word).ToList();
            try
            {
                List<Hypothesis> result = new List<Hypothesis>();

                // Min and Average throw when no word matched, and the catch then returns an empty
                // list rather than one blank hypothesis.
                result.Add(new Hypothesis(
                    string.Join(" ", selectedWords.Select(word => word.Text).ToArray()),
                    new Location(
                        selectedWords.Select(word => word.Location.Top).Min(), // Top
                        selectedWords.Select(word => word.Location.Right).Max(), // Right
                        selectedWords.Select(word => word.Location.Bottom).Max(), // Bottom
                        selectedWords.Select(word => word.Location.Left).Min() // Left
                    ),
                    Convert.ToInt32(
                        selectedWords.Select(word => word.Quality).Average()
                ))); // Qualidade

                return result;

            }
            catch
            {
                return new List<Hypothesis>();
            }
        }
    }
}
