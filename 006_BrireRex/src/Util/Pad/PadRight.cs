/*
 * Left-aligns a value by padding its right side, with spaces by default, up to the given total
 * width; a longer value is returned unchanged.
 */
using System;


namespace BrireRex.Util.Pad {
    public class PadRight : IPad {
        public string Type => "Right";

        public string Apply(string value, int width) {
            return value.PadRight(width);
        }

        public string Apply(string value, int width, char paddingChar) {
            return value.PadRight(width, paddingChar);
        }
    }
}
