/*
 * Trims both ends of a value. Without arguments it removes TrimChars, or whitespace while
 * TrimChars is empty. The overloads use the given characters instead and ignore TrimChars.
 */
using System;


namespace BrireRex.Util.Trim {
    public class TrimFull : ITrim {
        public string Type => "Full";

        public char[] TrimChars { get; set; } = new char[0];      

        public string Apply(string value) {
            if (TrimChars.Length != 0) return value.Trim(TrimChars);
            else return value.Trim();
        }

        public string Apply(string value, char trimChar) {
            return value.Trim(new char[] { trimChar });
        }

        public string Apply(string value, char[] trimChars) {
            return value.Trim(trimChars);
        }       
    }
}
