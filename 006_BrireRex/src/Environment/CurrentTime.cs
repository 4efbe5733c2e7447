/*
 * Gives the current local time in the current culture's short time format.
 */
using System;

namespace BrireRex.Environment {
    public class CurrentTime : IVariable {
        public string Value() {
            return DateTime.Now.ToShortTimeString();
        }

        public string Description() {
            return "Hora atual";
        }
    }
}
