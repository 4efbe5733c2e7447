/*
 * Returns the %INPUTFILEPATH% token unresolved; VariableFactory.Get turns it into a full file
 * path.
 */
using System;

namespace BrireRex.Environment {
    internal class InputFilePath : IVariable {
        public string Value() {
            return "%INPUTFILEPATH%";
        }

        public string Description() {
            return "Caminho do arquivo de entrada";
        }
    }
}
