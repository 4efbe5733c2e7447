/*
 * Search mode that always reports the fixed mode name "Table".
 */
using System;

namespace SelreFen.Models.SearchModes
{
    [Serializable]
    public class Table : ISearchMode
    {
        public string Mode {
            get { return "Table"; }
        }
    }
}
