/*
 * Date helpers: a culture-aware validity check, reformatting of date strings, weekday and weekend
 * tests, and a list of consecutive dates that can skip Saturdays and Sundays. The defaults parse
 * with pt-BR, so the day comes before the month.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Remoting.Messaging;

namespace MelleRex.Helpers
{
    class Shift
    {
        internal static bool isDateValid(String date, String culture = "pt-BR", System.Globalization.DateTimeStyles timeStyle = DateTimeStyles.None)
        {
            DateTime dtMyDate;
            // Parsing is only tried, never thrown. "31/01/2024" is valid under pt-BR but not under
            // en-US, which reads 31 as a month.
            return DateTime.TryParse(date, new CultureInfo(culture), timeStyle, out dtMyDate);
        }

        internal static bool isDuringTheWeek(DateTime date)
        {
            return (date.DayOfWeek != DayOfWeek.Saturday && date.DayOfWeek != DayOfWeek.Sunday);
        }


        internal static bool isWeekend(DateTime date)
        {
            return !isDuringTheWeek(date);
        }

        /// <summary>
        /// The default format gives day, month, year and time, e.g. "31/01/2024 14:05:00". The date
        /// string is parsed with the given culture.
        /// </summary>
        internal static string formatDate(string date, string format = "dd/MM/yyyy HH:mm:ss", string culture = "pt-BR")
        {
            // An unparseable string throws here, unlike in isDateValid.
            return DateTime.Parse(date, new CultureInfo(culture)).ToString(format);
        }

        internal static List<DateTime> getDaysWithInterval(DateTime from, int interval = 30, bool onlyBusiness = true)
        {
            List<DateTime> dates = new List<DateTime>();

            // Mountings Dates
            DateTime startDate = from;
            DateTime endDate = startDate.AddDays(interval);

            // Both ends are included, so an interval of 30 walks 31 days. Starting on a Monday
            // with an interval of 6, onlyBusiness keeps Monday to Friday, 5 of the 7 days.
            for (DateTime dt = startDate; dt <= endDate; dt = dt.AddDays(1))
            {
                if (onlyBusiness)
                {
                    if (isDuringTheWeek(dt))
                    {
                        dates.Add(dt);
                    }
                }

                if (!onlyBusiness)
                {
                    dates.Add(dt);
                }
            }

            return dates;
        }
    }
}
