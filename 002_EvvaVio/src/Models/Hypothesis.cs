/*
 * Holds one candidate from a search: its text, its page location, and an integer quality used to
 * choose among candidates.
 */
using BrireRex.Basic;

namespace EvvaVio.Models
{
    internal class Hypothesis
    {
        public Hypothesis(string value, Location location, int quality)
        {
            Value = value;
            Location = location;
            Quality = quality;
        }
        public int Quality { get; set; }
        public Location Location { get; set; }
        public string Value { get; set; }
    }
}
