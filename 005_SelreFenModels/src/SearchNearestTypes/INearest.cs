/*
 * Contract for nearest-point descriptors: a Type name, a Reference string and integer X and Y.
 */
namespace SelreFen.Models.SearchNearestTypes
{
    public interface INearest
    {
        string Type { get; set; }
        string Reference { get; set; }
        int X { get; set; }
        int Y { get; set; }
    }
}
