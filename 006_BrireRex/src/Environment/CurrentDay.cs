/*
 * Gives today's day of the month as an unpadded number, such as "5".
 */
using System;

namespace BrireRex.Environment {
    public class CurrentDay : IVariable {
        public string Value() {
            return DateTime.Now.Day.ToString();
        }

        public string Description() {
            return "Data atual";
        }
    }
}
