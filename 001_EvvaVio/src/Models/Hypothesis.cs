/*
 * Holds one candidate value for a field, with its page location and a quality score. The
 * properties are settable because later steps rescore candidates and trim their values.
 */
using BrireRex.Basic;

namespace EvvaVio.Models
{    
    class Hypothesis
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
