using System;
using SelreFen.Models.Boundaries;

namespace SelreFen.Models.SearchRelationTypes
{
    /// <summary>
    /// Relation naming one column header of a table: Reference is the header field, Offset is the
    /// column width as a percentage of the table width; Type is fixed.
    /// </summary>
    [Serializable]
    internal class TableHeader : IRelation
    {
        public string Reference { get; set; }
        public string Type
        {
            get { return "TableHeader"; }
        }
        public IBoundary Boundary { get; set; }
        public int Offset { get; set; }
    }
}
