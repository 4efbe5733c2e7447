/*
 * Reads table cells from the OCR lines of a page. Search finds the header fields among those
 * already located and takes the lowest header bottom as the table top. It derives bottom, left and
 * right limits from the first Above, RightOf and LeftOf relations, with -1 meaning unbounded.
 * Lines in that band are kept, and their words outside the horizontal limits are removed. The
 * width of the kept lines is then split into columns by each header relation's Offset, read as a
 * percentage, and every kept line yields one hypothesis per column.
 */
using System.Collections.Generic;
using System.Linq;
using EvvaVio.Models;
using SelreFen.Models;
using BrireRex.Binder.OCR;
using BrireRex.Binder.Output;
using BrireRex.Basic;
using Page = BrireRex.Binder.OCR.Page;
using Field = BrireRex.Binder.Output.Field;

namespace EvvaVio.Controllers.LegworkMethods
{
    internal class Table
    {
        public static List<Hypothesis> Search(SearchRelations relations, Page page, List<Field> found, Location limit)
        {
            // Header relations keep their configured order, and that order, not the header
            // positions, decides which Offset sizes which column.
            List<SelreFen.Models.SearchRelationTypes.IRelation> headerRelations = relations.Relations.Where(ele => ele.Type == "TableHeader").ToList();
            // Header fields that were found (have a position) are matched by full name and ordered
            // left to right, so column order follows their horizontal position on the page.
            List<Field> headerFields = found.Where(x => x.Position != null && headerRelations.Select(r => r.Reference).Contains(x.FullName)).ToList().OrderBy(element => element.Position.Left).ToList();
            // Fewer matched headers than header relations means the table cannot be laid out, so
            // no hypotheses are returned; so too when a bound field below was not found.
            if (headerFields.Count() < headerRelations.Count()) return new List<Hypothesis>();
            if (relations.Relations.Where(r => r.Type == "Above" || r.Type == "RightOf" || r.Type == "LeftOf").Any(r => found.Any(x => x.Position == null && r.Reference.Contains(x.FullName)))) return new List<Hypothesis>();

            // Rows must start at or below the lowest header bottom.
            double top = headerFields.Select(element => element.Position.Bottom).Max();
            double bottom;
            // The first Above relation limits rows from below. With boundary TOP the uppermost top
            // of the referenced fields is used, otherwise their lowermost bottom, and then Offset
            // is added: a field top of 500 with Offset -5 gives 495.
            if (relations.Relations.Where(ele => ele.Type == "Above").Count() > 0)
            {
                SelreFen.Models.SearchRelationTypes.IRelation relation = relations.Relations.Where(ele => ele.Type == "Above").FirstOrDefault();
                if (relation != null)
                {
                    if (relation.Boundary.Type.ToUpper() == "TOP")
                    {
                        // Min and Max throw when no field in found matches the reference, so the
                        // referenced field must be among those searched before this one.
                        bottom = found.Where(x => relation.Reference.Contains(x.FullName)).Select(i => i.Position.Top).Min();
                    }
                    else
                    {
                        bottom = found.Where(x => relation.Reference.Contains(x.FullName)).Select(i => i.Position.Bottom).Max();
                    }
                    bottom += relation.Offset;
                }
                else
                {
                    bottom = -1;
                }
            }
            else
            {
                bottom = -1;
            }

            double left;
            // RightOf and LeftOf mirror this for the horizontal limits, taking a field's left edge
            // only when the boundary is LEFT and its right edge otherwise.
            if (relations.Relations.Where(ele => ele.Type == "RightOf").Count() > 0)
            {
                SelreFen.Models.SearchRelationTypes.IRelation relation = relations.Relations.Where(ele => ele.Type == "RightOf").FirstOrDefault();
                if (relation != null)
                {
                    if (relation.Boundary.Type.ToUpper() == "LEFT")
                    {
                        left = found.Where(x => relation.Reference.Contains(x.FullName)).Select(i => i.Position.Left).Min();
                    }
                    else
                    {
                        left = found.Where(x => relation.Reference.Contains(x.FullName)).Select(i => i.Position.Right).Max(); 
                    }
                    left += relation.Offset;
                }
                else
                {
                    left = -1;
                }
            }
            else
            {
                left = -1;
            }

            double right;
            if (relations.Relations.Where(ele => ele.Type == "LeftOf").Count() > 0)
            {
                SelreFen.Models.SearchRelationTypes.IRelation relation = relations.Relations.Where(ele => ele.Type == "LeftOf").FirstOrDefault();
                if (relation != null)
                {
                    if (relation.Boundary.Type.ToUpper() == "LEFT")
                    {
                        right = found.Where(x => relation.Reference.Contains(x.FullName)).Select(i => i.Position.Left).Min();
                    }
                    else
                    {
                        right = found.Where(x => relation.Reference.Contains(x.FullName)).Select(i => i.Position.Right).Max();
                    }
                    right += relation.Offset;
                }
                else
                {
                    right = -1;
                }
            }
            else
            {
                right = -1;
            }

            // Flattens areas, paragraphs and lines, keeping non-blank lines whose Top is at least
            // top and whose Bottom is at most bottom, or any Bottom when bottom is -1.
            List<Line> lines = page.Areas.SelectMany(area => area.Paragraphes, (area, paragraph) => new { area, paragraph }).SelectMany(a => a.paragraph.Lines, (a, line) => new { a, line })
                .Where(a => a.line.Location.Top >= top && (a.line.Location.Bottom <= bottom || bottom == -1)).Select(a => a.line).Where(l => l.Text.Trim() != string.Empty).ToList();
            lines.ForEach(line =>
            {
                // Words not wholly between left and right are removed from the page's own word
                // lists, so the page itself is changed for any later use.
                line.Words.RemoveAll(w => !((w.Location.Left >= left || left == -1) && (w.Location.Right <= right || right == -1)));
            });

            // The bounds are recomputed from the kept lines, so columns span the actual text
            // width; with no lines there are no rows, so no hypotheses are returned.
            if (lines.Count == 0) return new List<Hypothesis>();
            left = lines.Select(l => l.Location.Left).Min();
            right = lines.Select(l => l.Location.Right).Max();
            double width = right - left;

            double init = left;
            List<Limits> limits = new List<Limits>();
            for (int i = 0; i < headerRelations.Count; i++)
            {
                // Columns are laid side by side from left, each Offset percent of width, rounded:
                // width 400 with Offsets 25 and 75 gives 0 to 100 and 100 to 400, measured from
                // left.
                double end = init + System.Math.Round(width / 100 * headerRelations[i].Offset);
                limits.Add(new Limits(init, end));

                init = end;
            }

            List<Hypothesis> result = new List<Hypothesis>();
            lines.ForEach(line =>
            {
                limits.ForEach(l =>
                {
                    // A word counts only when it lies wholly inside the column, so a word
                    // straddling a boundary appears in no column.
                    string text = string.Join(" ", line.Words.Where(word => word.Location.Left >= l.Left && word.Location.Right <= l.Right).Select(word => word.Text).ToArray());
                    int quality = 0;
                    try
                    {
                        // Average throws when the column has no words; the catch then leaves
                        // quality at 0, and the cast drops any fraction.
                        quality = (int)line.Words.Where(word => word.Location.Left >= l.Left && word.Location.Right <= l.Right).Average(word => word.Quality);
                    }
                    catch
                    {
                        // No Quality
                    }
                    
                    // A hypothesis is added for every line and column, even with empty text, so
                    // the result holds lines times columns entries.
                    result.Add(new Hypothesis(text, new Location(line.Location.Top, l.Right, line.Location.Bottom, l.Left), quality));
                });
            });
            
            return result;
        }
    }
}
