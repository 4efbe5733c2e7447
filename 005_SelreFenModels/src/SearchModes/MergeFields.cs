/*
 * Search mode whose Mode property always returns the name "MergeFields".
 */
using System;

namespace SelreFen.Models.SearchModes
{
    [Serializable]
    public class MergeFields : ISearchMode
    {
        public string Mode {
            get { return "MergeFields"; }
        }
    }
}
