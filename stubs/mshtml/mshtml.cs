// Stand-in for the Microsoft.mshtml interop interfaces (IE's DOM as WPF's WebBrowser.Document hands it out):
// only the members MelleRex's Browser and Helpers/CQuery call. Interfaces only; VARIANT results are dynamic,
// as they are when the real interop assembly is embedded.
using System.Collections;

namespace mshtml
{
    public interface IHTMLElement
    {
        string innerHTML { get; set; }
        string innerText { get; set; }
        string className { get; set; }
        string tagName { get; }
        dynamic document { get; }
        dynamic all { get; }
        dynamic children { get; }
        dynamic getAttribute(string strAttributeName, int lFlags = 0);
        void setAttribute(string strAttributeName, object AttributeValue, int lFlags = 1);
        void click();
    }

    public interface IHTMLElementCollection : IEnumerable
    {
        dynamic tags(object tagName);
        dynamic item(object name, object index);
    }

    public interface HTMLDocument
    {
        IHTMLElementCollection all { get; }
        IHTMLElement body { get; }
        string domain { get; set; }
    }

    public interface HTMLInputElement : IHTMLElement
    {
        bool @checked { get; set; }
    }
}
