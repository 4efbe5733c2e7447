/*
 * Relation "Above" storing a Reference name, an IBoundary and an integer Offset; its Type is fixed
 * and read-only.
 */
using System;
using SelreFen.Models.Boundaries;

namespace SelreFen.Models.SearchRelationTypes
{
    [Serializable]
    internal class Above : IRelation
    {
        public string Reference { get; set; }
        public string Type
        {
            get { return "Above";}
        }
        public  IBoundary Boundary { get; set; }
        public int Offset { get; set; }
    }
}
