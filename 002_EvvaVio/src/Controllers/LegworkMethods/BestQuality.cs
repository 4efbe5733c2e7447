/*
 * Returns the earlier field with the highest quality as the only candidate, keeping its value,
 * position and quality. A null or empty list throws inside the ordering or First, and the catch
 * turns that into no candidates.
 */
using System.Linq;
using System.Collections.Generic;
using BrireRex.Binder.Output;
using EvvaVio.Models;

namespace EvvaVio.Controllers.LegworkMethods
{
    internal class BestQuality
    {
        public static List<Hypothesis> Search(List<Field> fields)
        {
            List<Hypothesis> hypothesis;

            try
            {
                hypothesis = new List<Hypothesis>();

                Field field = fields.OrderByDescending(f => f.Quality).First();

                hypothesis.Add(new Hypothesis(field.Value, field.Position, field.Quality));

                return hypothesis;
            }
            catch
            {
                return new List<Hypothesis>();
            }
        }
    }
}
