/*
 * Search mode whose Mode property always returns the name "Position".
 */
using System;

namespace SelreFen.Models.SearchModes
{
    [Serializable]
    public class Position : ISearchMode
    {
        public string Mode {
            get { return "Position"; }
        }
    }
}
