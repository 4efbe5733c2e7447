/*
 * Contract for search-area constraints: a fixed Type name plus settable Ranges and Regions
 * strings.
 */
namespace SelreFen.Models.SearchConstraintTypes
{
    public interface ISearchAreaConstraints
    {
        string Type { get; }
        string Ranges { get; set; }
        string Regions { get; set; }
    }
}
