/*
 * Represents one XML leaf. AppendTo uses the given document to create an element named Name, sets
 * its inner text to Value and adds it under the parent.
 */
using System.Xml;

namespace BrireRex.Encoders.Xml {
    public class Element {
        private string name;
        public string Name { 
            get => name; 
            set => name = value; 
        }
        private string value;
        public string Value { 
            get => value; 
            set => this.value = value;
        }
        public Element(string name, string value) {
            this.name = name;
            this.value = value;
        }
        public void AppendTo(XmlDocument doc, XmlNode parent) {
            XmlElement node = doc.CreateElement(name);
            // Setting InnerText escapes markup characters in the value.
            node.InnerText = value;
            parent.AppendChild(node);
        }
    }
}
