/*
 * Supplies the machine name from the COMPUTERNAME environment variable, which is null when unset.
 */
using System;

namespace BrireRex.Environment {
    internal class ComputerName : IVariable {
        public string Value() {
            return System.Environment.GetEnvironmentVariable("COMPUTERNAME");
        }

        public string Description() {
            return "Nome do computador";
        }
    }
}
