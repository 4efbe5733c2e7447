/*
 * Search-area constraint named "First". Its Ranges getter returns null and its setter ignores
 * input, while Regions is an ordinary stored string.
 */
using System;

namespace SelreFen.Models.SearchConstraintTypes
{
    [Serializable]
    internal class First : ISearchAreaConstraints
    {
        public string Type
        {
            get { return "First"; }
        }

        public string Ranges
        {
            get { return null; }
            set { }
        }

        public string Regions { get; set; }
    }
}
