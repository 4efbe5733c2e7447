using System;

namespace SelreFen.Models.SearchNearestTypes
{
    /// <summary>
    /// Nearest-type "PageTopEdge"; assigning Type has no effect, and the other three properties
    /// store values.
    /// </summary>
    [Serializable]
    public class PageTopEdge : INearest
    {
        public string Type { get { return "PageTopEdge";} set { } }
        public string Reference { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
    }
}
