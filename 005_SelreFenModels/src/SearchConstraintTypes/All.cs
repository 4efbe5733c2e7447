/*
 * Search-area constraint named "All". Ranges always reads null and silently drops assignments,
 * while Regions stores whatever is set.
 */
using System;

namespace SelreFen.Models.SearchConstraintTypes
{
    [Serializable]
    internal class All : ISearchAreaConstraints
    {
        public string Type
        {
            get { return "All";}
        }

        public string Ranges
        {
            get { return null; } set { }
        }

        public string Regions { get; set; }
    }
}
