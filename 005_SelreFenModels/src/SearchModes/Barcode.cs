/*
 * Search mode whose Mode property always returns the name "Barcode".
 */
using System;

namespace SelreFen.Models.SearchModes
{
    [Serializable]
    public class Barcode : ISearchMode
    {
        public string Mode {
            get { return "Barcode"; }
        }
    }
}
