/*
 * Search mode whose Mode property always returns the name "FirstFound".
 */
using System;

namespace SelreFen.Models.SearchModes
{
    [Serializable]
    public class FirstFound : ISearchMode
    {
        public string Mode
        {
            get { return "FirstFound"; }
        }
    }
}
