/*
 * Returns the %OUTPUTPATH% token, which VariableFactory.Get resolves to a folder's full path.
 */
using System;

namespace BrireRex.Environment {
    internal class OutputPath : IVariable {
        public string Value() {
            return "%OUTPUTPATH%";
        }

        public string Description() {
            return "Caminho de saída";
        }
    }
}
