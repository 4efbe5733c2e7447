/*
 * Nearest-type "Element" carrying a Reference and X/Y. Setting Type is ignored, so it stays
 * "Element".
 */
using System;

namespace SelreFen.Models.SearchNearestTypes
{
    [Serializable]
    public class Element : INearest
    {
        public string Type { get { return "Element";} set { } }
        public string Reference { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
    }
}
