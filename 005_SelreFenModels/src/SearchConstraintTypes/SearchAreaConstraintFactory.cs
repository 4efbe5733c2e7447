/*
 * Builds a fresh ISearchAreaConstraints from a case-insensitive name. The constants are private,
 * so callers pass plain strings such as "range" or "Odd".
 */
using System;

namespace SelreFen.Models.SearchConstraintTypes
{
    public class SearchAreaConstraintFactory
    {
        private const string All = "ALL";
        private const string First = "FIRST";
        private const string Last = "LAST";
        private const string Even = "EVEN";
        private const string Odd = "ODD";
        private const string Range = "RANGE";

        public static ISearchAreaConstraints Construct(string type)
        {
            // Both "first" and "FIRST" select First. A null name throws before any case is
            // matched.
            switch (type.ToUpper())
            {
                case All:
                    return new All();
                case First:
                    return new First();
                case Last:
                    return new Last();
                case Even:
                    return new Even();
                case Odd:
                    return new Odd();
                case Range:
                    return new Range();
                // Any other name returns null, leaving callers to handle unknown constraint types.
                default:
                    return null;
            }
        }
    }
}
