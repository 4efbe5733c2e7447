/*
 * Writes one name/value pair as an XML element whose tag is the name and whose text is the value,
 * appended under a given parent. The name must therefore be a valid XML tag.
 */
using System.Xml;

namespace BrireRex.Binder.Log
{
    public class Element
    {
        private string name;
        private string value;
        public string Name { get => name; set => name = value; }
        public string Value { get => value; set => this.value = value; }
        public Element(string name, string value)
        {
            this.name = name;
            this.value = value;
        }
        public void AppendTo(XmlDocument doc, XmlNode parent) {
            XmlElement element = doc.CreateElement(name);
            element.InnerText = value;
            parent.AppendChild(element);
        }
    }
}
