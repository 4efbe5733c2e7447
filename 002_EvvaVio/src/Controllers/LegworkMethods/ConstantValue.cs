/*
 * Turns each given string into a hypothesis with quality 100 and no location, keeping order and
 * duplicates.
 */
using System.Collections.Generic;
using EvvaVio.Controllers.LegworkMethods.Options;
using EvvaVio.Models;
using EvvaVio.Tools;
using SelreFen.Models;
using BrireRex.Binder.OCR;

namespace EvvaVio.Controllers.LegworkMethods
{
    class ConstantValue
    {
        public static List<Hypothesis> Search(List<string> options)
        {
            try {
                List<Hypothesis> hypotheses = new List<Hypothesis>();
                foreach (string option in options)
                {
                    hypotheses.Add(new Hypothesis(option, null, 100));
                }
                return hypotheses;
            } catch {
                // A null options list fails in the loop and yields an empty list here.
                return new List<Hypothesis>();
            }
                
        }
    }
}
