/*
 * Constraint variant "Range", the one constraint type here whose Ranges property actually stores a
 * value alongside Regions.
 */
using System;

namespace SelreFen.Models.SearchConstraintTypes
{
    [Serializable]
    internal class Range : ISearchAreaConstraints
    {
        public string Type
        {
            get {return "Range";}
        }

        public string Ranges { get; set;}

        public string Regions { get; set;}
    }
}
