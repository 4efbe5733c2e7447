/*
 * Search-area constraint named "Even". Writes to Ranges are discarded, so it always reads null;
 * only Regions keeps a value.
 */
using System;

namespace SelreFen.Models.SearchConstraintTypes
{
    [Serializable]
    internal class Even : ISearchAreaConstraints
    {
        public string Type
        {
            get { return "Even";}
        }

        public string Ranges
        {
            get { return null; }
            set { }
        }

        public string Regions { get; set; }
    }
}
