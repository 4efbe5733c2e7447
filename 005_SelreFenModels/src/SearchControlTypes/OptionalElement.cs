/*
 * Search control whose Rule always reports the fixed name "Optional".
 */
using System;

namespace SelreFen.Models.SearchControlTypes
{
    [Serializable]
    public class OptionalElement : ISearchControl
    {
        public string Rule
        {
            get { return "Optional";}
        }
    }
}
