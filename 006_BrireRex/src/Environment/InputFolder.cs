/*
 * Returns the %INPUTFOLDER% token, which VariableFactory.Get resolves to a folder name.
 */
using System;

namespace BrireRex.Environment {
    internal class InputFolder : IVariable {
        public string Value() {
            return "%INPUTFOLDER%";
        }

        public string Description() {
            return "Nome da pasta de entrada";
        }
    }
}
