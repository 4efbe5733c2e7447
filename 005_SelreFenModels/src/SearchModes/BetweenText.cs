/*
 * Search mode whose Mode property always returns the name "BetweenText".
 */
using System;

namespace SelreFen.Models.SearchModes
{
    [Serializable]
    public class BetweenText : ISearchMode
    {
        public string Mode {
            get { return "BetweenText"; }
        }
    }
}
