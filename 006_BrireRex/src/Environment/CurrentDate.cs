/*
 * Gives today's date in the current culture's long date format.
 */
using System;

namespace BrireRex.Environment {
    public class CurrentDate : IVariable {
        public string Value() {
            return DateTime.Now.ToLongDateString();
        }

        public string Description() {
            return "Data atual";
        }
    }
}
