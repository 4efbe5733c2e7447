/*
 * Contract for search modes: a single read-only Mode name string.
 */
namespace SelreFen.Models.SearchModes
{
    public interface ISearchMode
    {
        string Mode { get; }
    }
}
