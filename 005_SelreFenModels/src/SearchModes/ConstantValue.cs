/*
 * Search mode whose Mode property always returns the name "ConstantValue".
 */
using System;

namespace SelreFen.Models.SearchModes
{
    [Serializable]
    public class ConstantValue : ISearchMode
    {
        public string Mode {
            get { return "ConstantValue"; }
        }
    }
}
