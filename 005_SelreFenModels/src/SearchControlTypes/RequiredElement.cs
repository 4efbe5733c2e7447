/*
 * Search control with Rule "Required" and an explicit, empty parameterless constructor.
 */
using System;

namespace SelreFen.Models.SearchControlTypes
{
    [Serializable]
    public class RequiredElement : ISearchControl
    {
        public RequiredElement() {}

        public string Rule
        {
            get { return "Required";}
        }
    }
}
