/*
 * Builds an area from an XML element, adding its description attribute and its child word
 * elements, kept as titles, to whatever the Search base reads; Export writes the same shape back
 * as an area element.
 */
using System.Collections.Generic;
using System.Xml;

namespace BrireRex.Synonym {
    public class Area : Search {

        string description;
        List<Word> titles;

        public string Description {
            get => description;
            set => description = value;
        }

        public List<Word> Titles {
            get => titles;
            set => titles = value;
        }

        public Area(XmlElement node) : base(node) {
            description = node.GetAttribute("description");
            titles = new List<Word>();
            
            // The relative XPath "word" selects only direct children, so word elements nested
            // deeper are not taken as titles.
            foreach (XmlElement title in node.SelectNodes("word")) {
                titles.Add(new Word(title));
            }
        }

        public XmlNode Export(XmlDocument document) {
            XmlElement root = document.CreateElement("area");
            root.SetAttribute("description", description);

            if (titles.Count > 0) {
                titles.ForEach(word => {
                    root.AppendChild(word.Export(document));
                });
            }

            if (Words != null) {
                root.AppendChild(base.Export(document));
            }

            return root;
        }
    }
}
