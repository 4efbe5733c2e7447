/*
 * Joins the values of all fields, in order, into one hypothesis with no position, separated by
 * single spaces, whose quality is the mean of the field qualities.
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
    class MergeFields
    {
        public static List<Hypothesis> Search(List<Field> fields)
        {
            try
            {
                List<Hypothesis> hypotheses = new List<Hypothesis>();

                int count = 1;
                Hypothesis hypothesis = new Hypothesis(string.Empty, null, 0);
                foreach (Field field in fields)
                {
                    // Trimming after each append keeps blank field values from leaving stray
                    // spaces at either end.
                    hypothesis.Value = hypothesis.Value + " " + field.Value;
                    hypothesis.Value = hypothesis.Value.Trim();
                    // A running mean, so the merged quality is the average of the field qualities.
                    hypothesis.Quality = hypothesis.Quality + ((field.Quality - hypothesis.Quality) / count++);
                }
                // With no fields the result is still one hypothesis, with an empty value and
                // quality 0.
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
