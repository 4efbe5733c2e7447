/*
 * Picks, from candidate hypotheses, the one nearest a reference whose kind is named by
 * reference.Type: a page edge, an X or Y coordinate, a point, or a field found earlier. Go scores
 * every candidate, keeps all that equal the best score exactly, and passes that tie set to
 * Quality.Higher. Distance and Closest score box edges against the reference. For fields,
 * UsableHypothesis and Exists first drop boxes nested in ones already kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvvaVio.Controllers.LegworkMethods;
using EvvaVio.Models;
using SelreFen.Models.SearchNearestTypes;
using BrireRex.Binder.Output;
using BrireRex.Basic;

namespace EvvaVio.Controllers.LegworkFilters
{
    internal class Immediate
    {
        /// <summary>
        /// Absolute difference of the two values: 3 and 7 give 4.
        /// </summary>
        static double Distance(double a, double b)
        {
            double dif = a - b;
            if (dif < 0)
                return -dif;
            return dif;
        }
        /// <summary>
        /// Minimum of the two values; paired with Distance it scores a box by whichever of its
        /// edges is nearer.
        /// </summary>
        static double Closest(double a, double b)
        {
            if (a < b)
                return a;
            return b;
        }

        /// <summary>
        /// True when element's box lies within, or equals, at least one box in the list; any
        /// exception from the query is swallowed and reported as false.
        /// </summary>
        static bool Exists(List<Hypothesis> hypothesis, Hypothesis element)
        {
            bool result;
            try
            {
                result = hypothesis.Where(hypothesi => element.Location.Left >= hypothesi.Location.Left && element.Location.Right <= hypothesi.Location.Right && element.Location.Top >= hypothesi.Location.Top && element.Location.Bottom <= hypothesi.Location.Bottom).Count() > 0;
            }
            catch
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// After sorting top then left, a candidate is kept when the list is still empty, when no
        /// kept box contains it, or when it lies wholly below or above the last kept box; otherwise
        /// it is dropped.
        /// </summary>
        static List<Hypothesis> UsableHypothesis(List<Hypothesis> hypothesis)
        {
            List<Hypothesis> result = new List<Hypothesis>();
            foreach (Hypothesis hypotesi in hypothesis.OrderBy(hypotesi => hypotesi.Location.Top).ThenBy(hypotesi => hypotesi.Location.Left).ToList())
            {
                if ((result.Count == 0 || !Exists(result, hypotesi) || hypotesi.Location.Top > result.Last().Location.Bottom) || hypotesi.Location.Bottom < result.Last().Location.Top)
                    result.Add(hypotesi);
            }
            return result;
        }
        public static Hypothesis Go(INearest reference, List<Field> found, List<Hypothesis> possibilities)
        {
            double distance = 0;

            // Each scoring branch calls Max or Min, which throw on an empty sequence, so that
            // branch needs at least one candidate.
            switch (reference.Type)
            {
                // Page edges select the extreme edge value; every box sharing that value goes on
                // to Quality.Higher.
                case "PageBottomEdge":
                    distance = possibilities.Select(p => p.Location.Bottom).Max();
                    
                    return Quality.Higher(possibilities.Where(p => p.Location.Bottom == distance).ToList());
                case "PageTopEdge":
                    distance = possibilities.Select(p => p.Location.Top).Min();

                    return Quality.Higher(possibilities.Where(p => p.Location.Top == distance).ToList());
                case "PageLeftEdge":
                    distance = possibilities.Select(p => p.Location.Left).Min();

                    return Quality.Higher(possibilities.Where(p => p.Location.Left == distance).ToList());
                case "PageRightEdge":
                    distance = possibilities.Select(p => p.Location.Right).Max();

                    return Quality.Higher(possibilities.Where(p => p.Location.Right == distance).ToList());
                // Scored by the nearer of top and bottom to reference.Y: with Y at 100, a box from
                // 90 to 120 scores 10.
                case "YCoordinate":
                    distance = possibilities.Select(p => Closest(Distance(p.Location.Top, reference.Y), Distance(p.Location.Bottom, reference.Y))).Min();

                    return Quality.Higher(possibilities.Where(p => Closest(Distance(p.Location.Top, reference.Y), Distance(p.Location.Bottom, reference.Y)) == distance).ToList());
                case "XCoordinate":
                    distance = possibilities.Select(p => Closest(Distance(p.Location.Left, reference.X), Distance(p.Location.Right, reference.X))).Min();

                    return Quality.Higher(possibilities.Where(p => Closest(Distance(p.Location.Left, reference.X), Distance(p.Location.Right, reference.X)) == distance).ToList());
                // Vertical and horizontal scores are summed: Y 100 and X 50 against a box with top
                // 90, bottom 120, left 60 and right 80 score 10 + 10 = 20.
                case "Points":
                    distance = possibilities.Select(p => Closest(Distance(p.Location.Top, reference.Y), Distance(p.Location.Bottom, reference.Y)) + Closest(Distance(p.Location.Left, reference.X), Distance(p.Location.Right, reference.X))).Min();

                    return Quality.Higher(possibilities.Where(p => distance == (Closest(Distance(p.Location.Top, reference.Y), Distance(p.Location.Bottom, reference.Y)) + Closest(Distance(p.Location.Left, reference.X), Distance(p.Location.Right, reference.X)))).ToList());
                case "Element":
                    // The referenced field is looked up among those already found; if it is
                    // absent, the candidates are ranked by quality alone.
                    Field element = Title.Go(found, reference.Reference, true);
                    if (element == null) return Quality.Higher(possibilities);

                    List<Hypothesis> possibilitiesWithoutTransition = UsableHypothesis(possibilities);
                    // On each axis the smallest of the four edge-to-edge gaps is taken, so a
                    // candidate sharing an edge line with the field scores 0 on that axis.
                    distance = possibilitiesWithoutTransition.Select(p => Closest(Closest(Distance(p.Location.Top, element.Position.Top), Distance(p.Location.Top, element.Position.Bottom)), Closest(Distance(p.Location.Bottom, element.Position.Top), Distance(p.Location.Bottom, element.Position.Bottom)))
                                                                                + Closest(Closest(Distance(p.Location.Left, element.Position.Left), Distance(p.Location.Left, element.Position.Right)), Closest(Distance(p.Location.Right, element.Position.Left), Distance(p.Location.Right, element.Position.Right)))).Min();

                    return Quality.Higher(possibilitiesWithoutTransition.Where(p =>
                    {
                        return distance == (Closest(Closest(Distance(p.Location.Top, element.Position.Top), Distance(p.Location.Top, element.Position.Bottom)), Closest(Distance(p.Location.Bottom, element.Position.Top), Distance(p.Location.Bottom, element.Position.Bottom)))
                                            + Closest(Closest(Distance(p.Location.Left, element.Position.Left), Distance(p.Location.Left, element.Position.Right)), Closest(Distance(p.Location.Right, element.Position.Left), Distance(p.Location.Right, element.Position.Right))));
                    }).ToList());
                // Unknown reference types fall back to the best-quality candidate.
                default:
                    return Quality.Higher(possibilities);
            }
        }
    }
}
