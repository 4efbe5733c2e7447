/*
 * Search-area constraint named "Odd". Assignments to Ranges are dropped and reads give null, while
 * Regions holds whatever is assigned.
 */
using System;

namespace SelreFen.Models.SearchConstraintTypes
{
    [Serializable]
    internal class Odd : ISearchAreaConstraints
    {
        public string Type
        {
            get { return "Odd"; }
        }

        public string Ranges
        {
            get { return null; }
            set { }
        }

        public string Regions { get; set; }
    }
}
