/*
 * Turns each option into a variable through VariableFactory and returns its value as a hypothesis
 * with no location and quality 100; any exception discards every result and yields an empty list.
 */
using System.Collections.Generic;
using EvvaVio.Models;
using BrireRex.Environment;

namespace EvvaVio.Controllers.LegworkMethods
{
    internal class ValueVariable
    {
        public static List<Hypothesis> Search(List<string> options)
        {
            try
            {
                List<Hypothesis> result = new List<Hypothesis>();
                foreach (string option in options)
                {
                    IVariable variable = VariableFactory.construct(option);
                    result.Add(new Hypothesis(variable.Value(), null, 100));
                }
                return result;
            }
            catch
            {
                return new List<Hypothesis>();
            }
        }
    }
}
