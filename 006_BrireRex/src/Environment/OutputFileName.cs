/*
 * Returns the %OUTPUTFILENAME% token, which VariableFactory.Get resolves to a file name.
 */
using System;

namespace BrireRex.Environment {
    internal class OutputFileName : IVariable {
        public string Value() {
            return "%OUTPUTFILENAME%";
        }

        public string Description() {
            return "Nome do arquivo de saída";
        }
    }
}
