/*
 * Search mode whose Mode property always returns "RegularExpression".
 */
using System;

namespace SelreFen.Models.SearchModes
{
    [Serializable]
    public class RegularExpression : ISearchMode
    {
        public string Mode {
            get { return "RegularExpression"; }
        }
    }
}
