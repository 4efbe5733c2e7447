/*
 * Search-area constraint named "Last". Ranges ignores any assigned value and returns null; Regions
 * is stored normally.
 */
using System;

namespace SelreFen.Models.SearchConstraintTypes
{
    [Serializable]
    internal class Last : ISearchAreaConstraints
    {
        public string Type
        {
            get { return "Last"; }
        }

        public string Ranges
        {
            get { return null; }
            set { }
        }

        public string Regions { get; set; }
    }
}
