/*
 * Gives the last day of the current UTC month as dd/MM/yyyy by adding the days left. For example,
 * day 10 of a 30-day month adds 20.
 */
using System;

namespace BrireRex.Environment {
    internal class LastDayTheMonth : IVariable {
        public string Value() {
            var today = DateTimeOffset.UtcNow;
            return today.AddDays(DateTime.DaysInMonth(today.Year, today.Month) - today.Day).ToString("dd/MM/yyyy");
        }

        public string Description() {
            return "Último dia do mês atual";
        }
    }
}
