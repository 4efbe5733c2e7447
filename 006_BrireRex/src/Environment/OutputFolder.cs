/*
 * Returns the %OUTPUTFOLDER% token, which VariableFactory.Get resolves to a folder name.
 */
using System;

namespace BrireRex.Environment {
    internal class OutputFolder : IVariable {
        public string Value() {
            return "%OUTPUTFOLDER%";
        }

        public string Description() {
            return "Nome da pasta de saída";
        }
    }
}
