/*
 * Picks the earlier result with the highest quality as the only candidate, keeping its value,
 * position and score. For equal scores the first in list order wins, because the sort is stable.
 * An empty list makes First throw, which is caught and returns no candidates.
 */
using System.Collections.Generic;
using System.Linq;
using EvvaVio.Models;
using SelreFen;
using BrireRex.Binder.Output;

namespace EvvaVio.Controllers.LegworkMethods
{
    class BestQuality
    {
        public static List<Hypothesis> Search(List<Field> fields)
        {
            try
            {
                var result = new List<Hypothesis>();

                var best = fields.OrderByDescending(field => field.Quality).First();
                result.Add(new Hypothesis(best.Value, best.Position, best.Quality));
                return result;
            }
            catch
            {
                return new List<Hypothesis>();
            }
        }
    }
}
