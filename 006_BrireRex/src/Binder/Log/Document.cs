/*
 * Collects named groups of name/value elements and writes them as XML, either appending to an
 * existing file or starting a new one. Save builds the tree through the project's Xml helper. It
 * asks each ElementsGroup to append its own element under a root node whose tag comes from Root,
 * and then writes the file.
 */
using System.Collections.Generic;
using System.Xml;

namespace BrireRex.Binder.Log
{
    public class Document
    {
        private string name;
        private string root;
        private List<ElementsGroup> elementsGroups;

        public string Name { get => name; set => name = value; }
        /// <summary>
        /// Returns the same value as Name, so the document name also serves as the root tag.
        /// </summary>
        public string Root { get => name; }
        public List<ElementsGroup> ElementsGroups { get => elementsGroups; set => elementsGroups = value; }
        public Document()
        {
            elementsGroups = new List<ElementsGroup>();
        }
        public Document(string name)
        {
            this.name = name;
            elementsGroups = new List<ElementsGroup>();
        }
        /// <summary>
        /// When the file exists and append is true, the existing file is loaded with encrypted
        /// passed through, and its root node is looked up by the Root tag. Otherwise a new document
        /// gets a UTF-8 declaration and a new root element. The final save call passes fixed false
        /// flags.
        /// </summary>
        public void Save(string path, bool append = true, bool encrypted = true)
        {
            XmlNode root;
            BrireRex.Util.Xml xml = new BrireRex.Util.Xml();
            if (System.IO.File.Exists(path) && append) {
                xml.Load(path, Root,false,encrypted);
                root= xml.SelectSingleNode(Root);
            }
            else
            {
                xml.AppendChild(xml.CreateXmlDeclaration("1.0", "UTF-8", null));
                root = xml.CreateElement(Root);
            }
            ElementsGroups.ForEach((group) => { group.AppendTo(xml, root); });
            xml.AppendChild(root);
            xml.Save(path, Root, false, false);
        }
    }
}
