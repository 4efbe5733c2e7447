using System;
using EvvaVio.Models;
using System.Collections.Generic;
using BrireRex.Binder.Output;

namespace EvvaVio.Controllers.LegworkMethods
{
    class MergeFields
    {
        /// <summary>
        /// Joins all field values with single spaces, trimmed, into one hypothesis with no
        /// location.
        /// </summary>
        public static List<Hypothesis> Search(List<Field> fields)
        {
            try
            {
                List<Hypothesis> result = new List<Hypothesis>();

                int count = 1;
                Hypothesis hypothesis = new Hypothesis(string.Empty, null, 0);

                foreach (Field field in fields)
                {
                    // The separator goes before each value and trimming drops it for the first one;
                    // a field with an empty value adds nothing.
                    hypothesis.Value += $" {field.Value}";
                    hypothesis.Value = hypothesis.Value.Trim();
                    // A running mean, so the merged quality is the average of the field qualities.
                    hypothesis.Quality += (field.Quality - hypothesis.Quality) / count++;
                }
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
