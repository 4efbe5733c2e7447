/*
 * Supplies the current user name from the USERNAME environment variable, which is null when unset.
 */
using System;

namespace BrireRex.Environment {
    internal class UserName : IVariable {
        public string Value() {
            return System.Environment.GetEnvironmentVariable("USERNAME");
        }

        public string Description() {
            return "Nome do usuário";
        }
    }
}
