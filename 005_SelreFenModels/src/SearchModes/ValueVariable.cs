using System;

namespace SelreFen.Models.SearchModes
{
    [Serializable]
    public class ValueVariable : ISearchMode
    {
        public string Mode {
            get { return "ValueVariable"; }
        }
    }
}
