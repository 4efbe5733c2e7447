/*
 * Contract for boundary markers, which expose only a read-only Type name.
 */
namespace SelreFen.Models.Boundaries
{
    public interface IBoundary
    {
        string Type { get; }
    }
}
