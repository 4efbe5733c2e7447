/*
 * Contract for search controls, each exposing one read-only Rule name.
 */
namespace SelreFen.Models.SearchControlTypes
{
    public interface ISearchControl
    {
        string Rule { get; }
    }
}
