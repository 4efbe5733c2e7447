/*
 * Returns the %INPUTPATH% token, which VariableFactory.Get resolves to a folder's full path.
 */
using System;

namespace BrireRex.Environment {
    internal class InputPath : IVariable {
        public string Value() {
            return "%INPUTPATH%";
        }

        public string Description() {
            return "Caminho de entrada";
        }
    }
}
