/*
 * Trims the end of a value. Without arguments it removes TrimChars, or whitespace while TrimChars
 * is empty. Given characters override TrimChars, and an empty array passed in also trims
 * whitespace.
 */
using System;


namespace BrireRex.Util.Trim {
    public class TrimRight : ITrim {
        public string Type => "Right";

        public char[] TrimChars { get; set; } = new char[0];


        public string Apply(string value) {
            if (TrimChars.Length != 0) return value.TrimEnd(TrimChars);
            else return value.TrimEnd();
        }

        public string Apply(string value, char trimChar) {
            return value.TrimEnd(new char[] { trimChar });
        }

        public string Apply(string value, char[] trimChars) {
            return value.TrimEnd(trimChars);
        }        
    }
}
