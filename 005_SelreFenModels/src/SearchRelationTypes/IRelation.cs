/*
 * Contract for spatial relations: a Reference, a fixed Type, a settable IBoundary and an integer
 * Offset.
 */
using SelreFen.Models.Boundaries;

namespace SelreFen.Models.SearchRelationTypes
{
    public interface IRelation
    {
        string Reference { get; set; }
        string Type { get; }
        IBoundary Boundary { get; set; }
        int Offset { get; set; }
    }
}
