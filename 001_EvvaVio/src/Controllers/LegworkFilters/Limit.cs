/*
 * Narrows a search area using relations to fields that have already been located, and picks
 * hypotheses by quality score. Limit.Go folds each relation into one Location whose four edges
 * start at -1, meaning open. For each relation, Title.Go finds the referenced field, and
 * LimitSearchArea moves one edge to that field's position plus a percentage offset. Once an edge
 * is set, a later relation can only tighten it, never widen it. Quality returns the first
 * hypothesis that holds the highest or the lowest score.
 */
using System.Collections.Generic;
using System.Linq;
using EvvaVio.Models;
using EvvaVio.Controllers.LegworkFilters;
using SelreFen.Models.SearchRelationTypes;
using BrireRex.Basic;
using BrireRex.Binder.Output;


namespace EvvaVio.Controllers.LegworkFilters
{
    internal class Limit
    {
        /// <summary>
        /// Relations are applied in list order. A null or empty list returns the all -1 location,
        /// leaving every edge open.
        /// </summary>
        public static Location Go(List<IRelation> relations, List<Field> found)
        {
            Location searchLimitFinal = new Location(-1, -1, -1, -1);
            if (relations != null)
                foreach (IRelation iRelation in relations) searchLimitFinal = LimitSearchArea(searchLimitFinal, found, iRelation);
            return searchLimitFinal;
        }

        /// <summary>
        /// Always returns current_limit, changed or not. The limit stays unchanged when the
        /// relation's Type or Boundary.Type matches no case, or when Reference names no located
        /// field.
        /// </summary>
        private static Location LimitSearchArea(Location current_limit, List<Field> fields, IRelation relation)
        {
            // Passing true means only fields with isFound set can be referenced. An unlocated
            // field with the same name is ignored.
            Field field = Title.Go(fields, relation.Reference,true);
            if (field == null) return current_limit;
            switch (relation.Type)
            {
                // Above moves the bottom edge to the smallest candidate seen. Offset is a
                // percentage of the field's height: with Top 200, Height 300 and Offset 10, the
                // candidate is 200 + 300 / 100 * 10 = 230.
                case "Above":
                    switch (relation.Boundary.Type)
                    {
                        case "Top":
                            if ((current_limit.Bottom == -1) ||
                                (current_limit.Bottom >
                                 field.Position.Top + field.Position.Height / 100 * relation.Offset))
                                current_limit.Bottom = field.Position.Top + field.Position.Height / 100 * relation.Offset;
                            break;
                        // Measuring from the field's lower edge lets the area extend down to cover
                        // the referenced field itself.
                        case "Bottom":
                            if ((current_limit.Bottom == -1) ||
                                (current_limit.Bottom >
                                 field.Position.Bottom + field.Position.Height / 100 * relation.Offset))
                                current_limit.Bottom = field.Position.Bottom +
                                                       field.Position.Height / 100 * relation.Offset;
                            break;
                    }

                    break;
                // Below mirrors Above. It raises the top edge to the largest candidate, so the
                // area's upper side only moves down.
                case "Below":
                    switch (relation.Boundary.Type)
                    {
                        case "Top":
                            if ((current_limit.Top == -1) ||
                                (current_limit.Top <
                                 field.Position.Top + field.Position.Height / 100 * relation.Offset))
                                current_limit.Top =
                                    field.Position.Top + field.Position.Height / 100 * relation.Offset;

                            break;
                        case "Bottom":
                            if ((current_limit.Top == -1) ||
                                (current_limit.Top <
                                 field.Position.Bottom + field.Position.Height / 100 * relation.Offset))
                                current_limit.Top =
                                    field.Position.Bottom + field.Position.Height / 100 * relation.Offset;
                            break;
                    }

                    break;
                // "LeftOf" keeps the smallest right edge, so the right side only moves left.
                case "LeftOf":
                    switch (relation.Boundary.Type)
                    {
                        case "Right":
                            if ((current_limit.Right == -1) ||
                                (current_limit.Right >
                                 field.Position.Right + field.Position.Width / 100 * relation.Offset))
                                current_limit.Right = field.Position.Right + field.Position.Width / 100 * relation.Offset;
                            break;
                        // Same rule as the Right boundary, but measured from the field's left edge
                        // plus a percentage of its width.
                        case "Left":
                            if ((current_limit.Right == -1) ||
                                (current_limit.Right >
                                 field.Position.Left + field.Position.Width / 100 * relation.Offset))
                                current_limit.Right = field.Position.Left + field.Position.Width / 100 * relation.Offset;
                            break;
                    }

                    break;
                case "RightOf":
                    switch (relation.Boundary.Type)
                    {
                        case "Right":
                            // "RightOf" keeps the largest left edge, so the left side only moves
                            // right.
                            if ((current_limit.Left == -1) ||
                                (current_limit.Left <
                                 field.Position.Right + field.Position.Width / 100 * relation.Offset))
                                current_limit.Left = field.Position.Right + field.Position.Width / 100 * relation.Offset;
                            break;
                        case "Left":
                            // Measured from the field's left edge, so a zero offset lets the area
                            // start at the field's own left side.
                            if ((current_limit.Left == -1) ||
                                (current_limit.Left <
                                 field.Position.Left + field.Position.Width / 100 * relation.Offset))
                                current_limit.Left = field.Position.Left + field.Position.Width / 100 * relation.Offset;
                            break;
                    }

                    break;
            }

            return current_limit;
        }
    }

    internal class Quality
    {
        /// <summary>
        /// Ties go to the earliest hypothesis in list order. An empty list makes Max throw
        /// InvalidOperationException, and a null list throws ArgumentNullException.
        /// </summary>
        public static Hypothesis Higher(List<Hypothesis> hypotheses)
        {
            int quality = hypotheses.Select(hypothesis => hypothesis.Quality).Max();
            return hypotheses.Where(hypothesis => hypothesis.Quality == quality).ToList().First();
        }

        /// <summary>
        /// Works like Higher but with Min. Ties again resolve to the earliest hypothesis.
        /// </summary>
        public static Hypothesis Lower(List<Hypothesis> hypotheses)
        {
            int quality = hypotheses.Select(hypothesis => hypothesis.Quality).Min();
            return hypotheses.Where(hypothesis => hypothesis.Quality == quality).ToList().First();
        }
    }

    internal class Title
    {
        /// <summary>
        /// When found is false, every field with a matching FullName qualifies. When it is true,
        /// only fields with isFound set qualify. Returns the first match in list order, or null if
        /// none matches, which callers must check.
        /// </summary>
        public static Field Go(List<Field> fields, string fullName, bool found)
        {
            return fields.Where(field => field.FullName == fullName && ((found && field.isFound) ||!found)).FirstOrDefault();
        }
    }
}
