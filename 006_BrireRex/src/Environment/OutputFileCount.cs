/*
 * Returns the %OUTPUTFILECOUNT% token unchanged and describes it as an auto-increment value.
 */
using System;

namespace BrireRex.Environment {
    internal class OutputFileCount : IVariable {
        public string Value() {
            return "%OUTPUTFILECOUNT%";
        }

        public string Description() {
            return "Auto incremento";
        }
    }
}
