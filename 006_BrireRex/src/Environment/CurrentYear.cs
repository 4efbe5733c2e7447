/*
 * Gives the current local year as a number string.
 */
using System;

namespace BrireRex.Environment {
    public class CurrentYear : IVariable {
        public string Value() {
            return DateTime.Now.Year.ToString();
        }

        public string Description() {
            return "Ano atual";
        }
    }
}
