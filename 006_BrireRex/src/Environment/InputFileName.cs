/*
 * Returns the %INPUTFILENAME% token as is; VariableFactory.Get resolves it to a file name.
 */
using System;

namespace BrireRex.Environment {
    internal class InputFileName : IVariable {
        public string Value() {
            return "%INPUTFILENAME%";
        }

        public string Description() {
            return "Nome do documento de entrada";
        }
    }
}
