/*
 * Groups name/value elements under one named XML element. AppendTo creates that element, writes
 * each element of the list into it in order and then attaches it to the parent, so the group name
 * must be a valid XML tag.
 */
using System.Collections.Generic;
using System.Xml;

namespace BrireRex.Binder.Log
{
    public class ElementsGroup
    {
        private string name;
        private List<Element> elements;

        public string Name { get => name; set => name = value; }
        public List<Element> Elements { get => elements; set => elements = value; }

        public ElementsGroup()
        {
            elements = new List<Element>();
        }
        public ElementsGroup(string name)
        {
            this.name = name;
            elements = new List<Element>();
        }
        /// <summary>
        /// Shares the source group's Elements list rather than copying it, so adding to either
        /// group changes both.
        /// </summary>
        public ElementsGroup(ElementsGroup group)
        {
            this.name = group.Name;
            this.elements = group.Elements;
        }
        public void AppendTo(XmlDocument doc, XmlNode parent)
        {
            XmlElement group = doc.CreateElement(name);
            elements.ForEach((element)=> { 
                new Element(element.Name,element.Value).AppendTo(doc, group);
            });
            parent.AppendChild(group);
        }
    }
}
