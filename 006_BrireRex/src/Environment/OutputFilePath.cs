/*
 * Returns the %OUTPUTFILEPATH% token, which VariableFactory.Get resolves to a full file path.
 */
using System;

namespace BrireRex.Environment {
    internal class OutputFilePath : IVariable {
        public string Value() {
            return "%OUTPUTFILEPATH%";
        }

        public string Description() {
            return "Caminho do arquivo de saída";
        }
    }
}
