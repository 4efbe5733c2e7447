/*
 * Declares something that supplies a string value together with a text describing it.
 */
namespace BrireRex.Environment
{
    public interface IVariable
    {
        string Value();
        string Description();
    }
}
