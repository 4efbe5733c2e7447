/*
 * Picks the first found field whose trimmed value is non-empty and returns it as a single
 * hypothesis carrying that field's position and quality, or an empty list when no field qualifies.
 */
using System;
using System.Collections.Generic;
using EvvaVio.Controllers.LegworkMethods.Options;
using EvvaVio.Models;
using EvvaVio.Tools;
using SelreFen.Models;
using BrireRex.Binder.Output;

namespace EvvaVio.Controllers.LegworkMethods
{
    class FirstFound
    {
        public static List<Hypothesis> Search(List<Field> fields)
        {
            try
            {
                List<Hypothesis> hypotheses = new List<Hypothesis>();
                Hypothesis hypothesis = new Hypothesis(string.Empty, null, 0);
                foreach (Field field in fields)
                {
                    // Found fields whose value trims to empty don't stop the loop.
                    if (field.isFound)
                    {
                        hypothesis = new Hypothesis(field.Value.Trim(), field.Position, field.Quality);
                    }
                    if (hypothesis.Value != string.Empty)
                    {
                        break;
                    }
                }

                // Throwing here sends the no-match case to the catch, which returns an empty list.
                if (hypothesis.Value.Trim() == string.Empty) throw new Exception();
                hypotheses.Add(hypothesis);

                return hypotheses;
            }
            catch
            {
                return new List<Hypothesis>();
            }

        }
    }

}
