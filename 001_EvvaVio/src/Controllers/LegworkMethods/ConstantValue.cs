/*
 * Turns each option string into a hypothesis with full quality (100) and no location, or returns
 * an empty list if building it fails, as with a null list.
 */
using EvvaVio.Models;
using System.Collections.Generic;

namespace EvvaVio.Controllers.LegworkMethods
{
    class ConstantValue
    {
        public static List<Hypothesis> Search(List<string> options)
        {
            try
            {
                List<Hypothesis> result = new List<Hypothesis>();
                foreach (var option in options)
                    result.Add(new Hypothesis(option, null, 100));
                return result;
            }
            catch
            {
                return new List<Hypothesis>();
            }
        }
    }
}
