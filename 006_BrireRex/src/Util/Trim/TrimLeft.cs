/*
 * Trims the start of a value. Without arguments it removes TrimChars, or whitespace while
 * TrimChars is empty. Given characters override TrimChars, and an empty array passed in also trims
 * whitespace.
 */
using System;


namespace BrireRex.Util.Trim {
    public class TrimLeft : ITrim {
        public string Type => "Left";

        public char[] TrimChars { get; set; } = new char[0];


        public string Apply(string value) {
            if (TrimChars.Length != 0) return value.TrimStart(TrimChars);
            else return value.TrimStart();
        }

        public string Apply(string value, char trimChar) {
            return value.TrimStart(new char[] { trimChar });
        }

        public string Apply(string value, char[] trimChars) {
            return value.TrimStart(trimChars);
        }
    }
}
