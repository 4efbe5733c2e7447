/*
 * Contract for field content kinds: a fixed Type name and a Verify predicate over raw text.
 */
namespace SelreFen.Models.SearchContentTypes
{
    public interface IContentType
    {
        string Type { get; }
        bool Verify(string value);
    }
}
