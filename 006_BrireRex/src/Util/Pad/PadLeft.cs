/*
 * Right-aligns a value by padding its left side, with spaces by default, up to the given total
 * width; a longer value is returned unchanged.
 */
using System;

namespace BrireRex.Util.Pad {
    public class PadLeft : IPad {
        public string Type => "Left";

        public string Apply(string value, int width) {
            return value.PadLeft(width);
        }

        public string Apply(string value, int width, char paddingChar) {
            return value.PadLeft(width, paddingChar);
        }
    }
}
