/*
 * Describes one search element: a named value with the location attributes Where, GoTo and
 * Attribute, which can be built directly, read from an XML Element node and written back by
 * AppendTo. The raw value is stored as given. Every read of Value returns it after the RemoveChars
 * entries and then the Replaces entries are applied through StringFormat. AppendTo writes the raw
 * text, so a save and reload keeps the unprocessed value and the same lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using BrireRex.Util;

namespace MelleRex.Models.Search
{
    public class Element: IDisposable
    {
        public string Name { get; set; }
        public string Where { get; set; }
        public string GoTo { get; set; }
        public string Attribute { get; set; }
        public List<string> Replaces { get; set; }
        public List<string> RemoveChars { get; set; }
        public bool IsHtml { get; set; }
        private string value;
        public string Value
        {
            get => Apply(this.value);
            set => this.value = value;
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Element is an instance of MelleRex.Models.Search.Element that is necessary to define the element of tribunal
        /// </summary>
        public Element(string name, string where, string goTo, string attribute, bool isHtml)
        {
            this.Name = name;
            this.Where = where;
            this.GoTo = goTo;
            this.Attribute = attribute;
            this.IsHtml = isHtml;
            this.RemoveChars = new List<string>();
            this.Replaces = new List<string>();
        }

        /// <summary>
        /// Element is an instance of MelleRex.Models.Search.Element that is necessary to define the element of tribunal
        /// </summary>
        public Element(string name, string where, string value, string goTo, bool isHtml, string attribute = null)
        {
            Name = name;
            Where = where;
            this.value = value;
            GoTo = goTo;
            // A null or empty attribute becomes the empty string here, while the other direct
            // constructor stores attribute exactly as passed.
            Attribute = String.IsNullOrEmpty(attribute) ? string.Empty : attribute;
            IsHtml = isHtml;
            RemoveChars = new List<string>();
            Replaces = new List<string>();
        }
        public Element(XmlElement node)
        {
            Name = node.GetAttribute("Name");
            Where = node.GetAttribute("Where");
            GoTo = node.GetAttribute("GoTo");
            Attribute = node.GetAttribute("Attribute");
            this.value = node.InnerText;
            // XmlElement.GetAttribute returns an empty string for a missing attribute, so an
            // absent IsHtml means false. A present value other than true or false (in any case)
            // makes Boolean.Parse throw FormatException.
            IsHtml = !string.IsNullOrEmpty(node.GetAttribute("IsHtml")) && Boolean.Parse(node.GetAttribute("IsHtml"));
            RemoveChars = new List<string>();
            var removeChars = node.GetAttribute("RemoveChars");
            if (!String.IsNullOrEmpty(removeChars))
            {
                // Entries are separated by ';', so RemoveChars="a;b" yields the entries "a" and
                // "b". Split keeps empty entries, so "a;;b" yields an empty entry between them.
                removeChars.Split(';').ToList().ForEach(@char =>
                {
                    this.RemoveChars.Add(@char);
                });
            }
            Replaces = new List<string>();
            var replaces = node.GetAttribute("Replaces");
            if (!String.IsNullOrEmpty(replaces))
            {
                replaces.Split(';').ToList().ForEach(replace =>
                {
                    Replaces.Add(replace);
                });
            }
        }

        private string Apply(string value)
        {
            // Removal runs before replacement, so replacement rules see text already stripped of
            // the removed entries. Empty lists leave the value untouched.
            if (RemoveChars.Count() > 0)
            {
                value = StringFormat.RemoveChars(value, RemoveChars);
            }
            if (Replaces.Count() > 0)
            {
                value = StringFormat.Replace(value, Replaces);
            }
            return value;
        }
        public XmlNode AppendTo(XmlDocument xDoc)
        {
            XmlElement node = xDoc.CreateElement("Element");
            node.SetAttribute("Name", Name);
            // Written with the attribute names and ';'-joined lists that the constructor reads.
            node.SetAttribute("Where", Where);
            node.SetAttribute("GoTo", GoTo);
            node.SetAttribute("Attribute", Attribute);
            node.SetAttribute("IsHtml", IsHtml.ToString());
            // Empty lists are left out, and the XML constructor turns a missing attribute back
            // into an empty list, so the round trip keeps them empty.
            if (RemoveChars.Count > 0) node.SetAttribute("RemoveChars", string.Join(";", RemoveChars));
            if (Replaces.Count > 0) node.SetAttribute("Replaces", string.Join(";", Replaces));
            node.InnerText = value;

            return node;
        }
    }
}
