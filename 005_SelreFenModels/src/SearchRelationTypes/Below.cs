/*
 * Relation "Below" holding a Reference, a Boundary and an Offset, with a read-only Type constant.
 */
using System;
using SelreFen.Models.Boundaries;

namespace SelreFen.Models.SearchRelationTypes
{
    [Serializable]
    internal class Below : IRelation
    {
        public string Reference { get; set; }
        public string Type
        {
            get { return "Below";}
        }
        public IBoundary Boundary { get; set; }
        public int Offset { get; set; }
    }
}
