/*
 * Relation "RightOf" with settable Reference, Boundary and Offset, and a Type getter that always
 * returns "RightOf".
 */
using System;
using SelreFen.Models.Boundaries;

namespace SelreFen.Models.SearchRelationTypes
{
    [Serializable]
    internal class RightOf : IRelation
    {
        public string Reference { get; set; }
        public string Type
        {
            get { return "RightOf"; }
        }
        public IBoundary Boundary { get; set; }
        public int Offset { get; set; }
    }
}
