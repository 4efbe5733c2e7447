/*
 * Search mode whose Mode property always returns the name "BestQuality".
 */
using System;

namespace SelreFen.Models.SearchModes
{
    [Serializable]
    public class BestQuality : ISearchMode
    {
        public string Mode
        {
            get { return "BestQuality"; }
        }
    }
}
