/*
 * Builds an XML file from named groups of name/value elements. Save writes each ElementsGroup as a
 * child of a single root element named by Root. When append is set and the file exists, the file
 * is loaded and the groups are added under its existing root node. Otherwise a fresh document with
 * a UTF-8 declaration and a new root element is written.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace BrireRex.Encoders.Xml { 
    public class Document {
        private string name;
        public string Name { 
            get => name;
            set => name = value;
        }
        private string root;
        public string Root { get => name; }
        private List<ElementsGroup> elementsGroups;
        public List<ElementsGroup> ElementsGroups {
            get => elementsGroups;
            set => elementsGroups = value;
        }
        public Document() {
            elementsGroups = new List<ElementsGroup>();
        }
        public Document(string name) {
            this.name = name;
            elementsGroups = new List<ElementsGroup>();
        }

        public void Save(string path, bool append = true, bool encrypted = true) {
            BrireRex.Util.Xml xdoc = new BrireRex.Util.Xml();
            XmlNode doc;
            if (File.Exists(path) & append) {
                xdoc.Load(path, Root, false, encrypted);
                doc = xdoc.SelectSingleNode($"{Root}");
            }
            else {
                xdoc.AppendChild(xdoc.CreateXmlDeclaration("1.0", "UTF-8", null));
                doc = xdoc.CreateElement(Root);
            }
            ElementsGroups.ForEach(group => {
                group.AppendTo(xdoc, doc);
            });
            // In the new-file case, this call is what attaches the root element to the document.
            xdoc.AppendChild(doc);
            xdoc.Save(path, Root, false, false);
        }
    }
}
