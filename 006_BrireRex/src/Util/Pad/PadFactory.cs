using System;


namespace BrireRex.Util.Pad {
    public class PadFactory {

        private const string Left = "LEFT";
        private const string Right = "RIGHT";

        /// <summary>
        /// The type is matched case-insensitively against LEFT and RIGHT, and anything else gives
        /// null. A null type throws.
        /// </summary>
        public static IPad construct(string type) {

            switch (type.ToUpper()) {

                case Left:return new PadLeft();

                case Right:return new PadRight();
                default:return null;
            }

        }

    }
}
