/*
 * Normalizes text. Apply substitutes an environment variable, strips a pattern and reformats a
 * date that parses; ApplyDate does the date step alone, ApplyCurrency rebuilds an amount from its
 * digits, and Replace and RemoveChars apply lists of regular expressions in order.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Globalization;
using BrireRex.Environment;



namespace BrireRex.Util {
    public class StringFormat {

        /// <summary>
        /// Percent signs are trimmed before the lookup, so %NAME% and NAME select the same
        /// variable; unknown names come back unchanged, percent signs included.
        /// </summary>
        private static string getEnviromentValue(string variable) {
            if (!VariableFactory.isVariable(variable.Trim('%'))) return variable ;
            else return VariableFactory.construct(variable.Trim('%')).Value();
        }

        public static string Apply(string value, string mask, string pattern = null, string dateFormatIn = null) {

            if (value.Length == 0) return value;

            value = getEnviromentValue(value);

            if (pattern != null && pattern.Length > 0) value = Regex.Replace(value, pattern, string.Empty);
            
            if (mask != null && mask != string.Empty) {

                value = Regex.Replace(value.ToUpper(), "MARCO", "MARÇO");

                // Because && binds tighter than ||, pt-BR applies when dateFormatIn is null or
                // empty, or contains dd, MM and yyyy separated by single non-word characters; any
                // other format uses en-US.
                CultureInfo cultureInfo = dateFormatIn != null && Regex.IsMatch(dateFormatIn, @"dd\WMM\Wyyyy") || (dateFormatIn == null || dateFormatIn == string.Empty) ? new CultureInfo("pt-BR") : new CultureInfo("en-US");

                // A value that does not parse is returned upper-cased, not as it came in.
                if (DateTime.TryParse(value, cultureInfo, DateTimeStyles.None, out var dt)) {
                    return dt.ToString(mask);
                }

                else return value;
            }

            else
                return value;
        }

        public static string ApplyDate(string value, string culture, string mask) {

            if (value.Length == 0) return value;

            value = Regex.Replace(value.ToUpper(), "MARCO", "MARÇO");

            // Only pt-BR, null or empty give pt-BR; any other culture name falls back to en-US.
            CultureInfo cultureInfo = culture != null && culture == "pt-BR" || (culture == null || culture == string.Empty) ? new CultureInfo("pt-BR") : new CultureInfo("en-US");

            if (DateTime.TryParse(value, cultureInfo, DateTimeStyles.None, out var dt)) {
                return dt.ToString(mask);
            }

            else return value;

            
        }
        
        public static string ApplyCurrency(string value, string cultureOut) {



            if (cultureOut == "" || cultureOut == null) cultureOut = "pt-BR";

            if (value.Length == 0) return value;
           
            //select the last occurrence of a past special char, or the end of a value of digits only
            MatchCollection matches  = Regex.Matches(value, @"[^a-zA-Z0-9_\s]");
            int lastOccurr = matches.Count > 0 ? matches[matches.Count - 1].Index : value.Length;

            //the decimal mark goes after the digits before it, whatever symbols or spaces come first
            int decimalIndex = Regex.Replace(value.Substring(0, lastOccurr), @"[\D]", string.Empty).Length;

            //remove all chars but digits of input value
            value = Regex.Replace(value, @"[\D]", string.Empty);
           
            // For "R$ 1.234,56", the last symbol is the comma at index 8 and four digits precede
            // it, so "1234,56" parses as 1234.56.
            decimal a = decimal.Parse(value.Insert(decimalIndex, ","), new CultureInfo("pt-BR"));

            // That amount becomes 1.234,56 for pt-BR and 1,234.56 for en-US.
            return string.Format(new CultureInfo(cultureOut), "{0:N2}", a);
        }

        public static string Replace(string value, List<string> partterns) {

            partterns.ForEach(parttern => {
                // Only the first and last comma pieces are used, so an entry without a comma
                // replaces each match with the pattern's own text.
                string[] split = parttern.Split(',');
                value = Regex.Replace(value, split.First(), split.Last());
            });

            return value;
        }

        public static string RemoveChars(string value, List<string> patterns) {

            patterns.ForEach(pattern => {                
                value = Regex.Replace(value, pattern, string.Empty);
            });

            return value;
        }
    }
}
