/*
 * Gives the current month as an unpadded number from 1 to 12.
 */
using System;

namespace BrireRex.Environment {
    public class CurrentMonth : IVariable {
        public string Value() {
            return DateTime.Now.Month.ToString();
        }

        public string Description() {
            return "Mês atual";
        }
    }
}
