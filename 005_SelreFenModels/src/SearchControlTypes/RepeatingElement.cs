/*
 * Search control whose Rule always reports the fixed name "Repeating".
 */
using System;

namespace SelreFen.Models.SearchControlTypes
{
    [Serializable]
    public class RepeatingElement : ISearchControl
    {
        public string Rule
        {
            get { return "Repeating";}
        }
    }
}
