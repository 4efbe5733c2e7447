/*
 * Groups Element entries under one named XML node. AppendTo creates an element named after the
 * group, appends one child per entry in list order, and then attaches it to the parent.
 */
using System.Collections.Generic;
using System.Xml;

namespace BrireRex.Encoders.Xml {
    public class ElementsGroup {
        private string name;
        public string Name {
            get => name;
            set => name = value;
        }
        private List<Element> elements;
        public List<Element> Elements {
            get => elements;
            set => elements = value;
        }
        public ElementsGroup() {
            elements = new List<Element>();
        }
        public ElementsGroup(string name) {
            this.name = name;
            elements = new List<Element>();
        }
        /// <summary>
        /// The copy shares the same Elements list as the source group, so adding to or removing
        /// from it shows through both groups.
        /// </summary>
        public ElementsGroup(ElementsGroup group) {
            this.name = group.Name;
            this.elements = group.Elements;
        }
        public void AppendTo(XmlDocument doc, XmlNode parent) {
            XmlElement node = doc.CreateElement(name);
            elements.ForEach(element => {
                new Element(element.Name, element.Value).AppendTo(doc, node);
            });
            parent.AppendChild(node);
        }
    }
}
