/*
 * Takes the trimmed value of the first found field as the sole hypothesis, with that field's
 * position and quality, and returns an empty list when no field supplies one.
 */
using System;
using EvvaVio.Models;
using System.Collections.Generic;
using BrireRex.Binder.Output;

namespace EvvaVio.Controllers.LegworkMethods
{
    class FirstFound
    {
        public static List<Hypothesis> Search(List<Field> fields)
        {
            try
            {
                List<Hypothesis> result = new List<Hypothesis>();
                Hypothesis hypothesis = new Hypothesis(string.Empty, null, 0);

                foreach (Field field in fields)
                {
                    if (field.isFound)
                    {
                        hypothesis = new Hypothesis(field.Value.Trim(), field.Position, field.Quality);
                    }

                    // A found field whose value is blank after trimming does not stop the loop, so
                    // a later found field can still supply the value.
                    if (hypothesis.Value != string.Empty)
                        break;
                }

                // The thrown exception only routes the no-value case into the catch, which returns
                // the empty list.
                if (hypothesis.Value.Trim() == string.Empty)
                    throw new Exception();

                result.Add(hypothesis);

                return result;
            }
            catch
            {
                return new List<Hypothesis>();
            }
        }
    }
}
