/*
 * Search mode whose Mode property always returns the name "Constraint".
 */
using System;

namespace SelreFen.Models.SearchModes
{
    [Serializable]
    public class Constraint : ISearchMode
    {
        public string Mode {
            get { return "Constraint"; }
        }
    }
}
