/*
 * Mirrors IRelation's members with a fixed Type "Constraint" but does not declare that interface;
 * with no modifier it is internal.
 */
using System;
using SelreFen.Models.Boundaries;

namespace SelreFen.Models.SearchRelationTypes
{
    [Serializable]
    class Constraint
    {
        public string Reference { get; set; }
        public string Type { get {return "Constraint";} }
        public IBoundary Boundary { get; set; }
        public int Offset { get; set; }
    }
}
