/*
 * Search control whose Rule getter always returns the constant string "Prohibited".
 */
using System;

namespace SelreFen.Models.SearchControlTypes
{
    [Serializable]
    public class ProhibitedElement : ISearchControl
    {
        public string Rule
        {
            get { return "Prohibited";}
        }
    }
}
