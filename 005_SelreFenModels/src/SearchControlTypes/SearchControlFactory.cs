/*
 * Creates an ISearchControl from a rule name. It upper-cases the input, so "optional" and
 * "Optional" both yield OptionalElement.
 */
using System;

namespace SelreFen.Models.SearchControlTypes
{
    [Serializable]
    public class SearchControlFactory
    {
        private const string Required = "REQUIRED";
        private const string Optional = "OPTIONAL";
        private const string Prohibited = "PROHIBITED";
        private const string Repeating = "REPEATING";
        private const string TableOfContents = "TABLEOFCONTENTS";

        public static ISearchControl construct(string type)
        {
            // Each rule string from an element's Rule property, such as "Required", round-trips
            // back to its class through this upper-casing.
            switch (type.ToUpper())
            {
                case Required:
                    return new RequiredElement();
                case Optional:
                    return new OptionalElement();
                case Prohibited:
                    return new ProhibitedElement();
                case Repeating:
                    return new RepeatingElement();
                case TableOfContents:
                    return new TableOfContents();
                default:
                    // Unmatched or empty names return null; a null name throws from ToUpper.
                    return null;
            }
        }
    }
}
