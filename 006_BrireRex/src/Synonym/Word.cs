/*
 * Holds the synonyms of one word as plain strings, read from and written to the description
 * attribute of synonym child elements.
 */
using System.Collections.Generic;
using System.Xml;

namespace BrireRex.Synonym {
    public class Word {
        private List<string> synonyms;
        public List<string> Synonyms {
            get { return synonyms; }
            set { synonyms = value; }
        }
        public Word(XmlNode node) {
            this.synonyms = new List<string>();
            foreach (XmlElement element in node.SelectNodes("synonym")) {
                // GetAttribute returns an empty string for a synonym that has no description, so
                // such entries are kept as empty strings.
                this.synonyms.Add(element.GetAttribute("description"));
            }
        }
        /// <summary>
        /// Produces a word element with one synonym child per entry, in list order. An empty list
        /// gives an empty word element.
        /// </summary>
        public XmlNode Export(XmlDocument document) {
            XmlElement root = document.CreateElement("word");
            {
                if (this.synonyms.Count > 0) {
                    this.synonyms.ForEach(synonym => {
                        XmlElement synonymelement = document.CreateElement("synonym");
                        {
                            synonymelement.SetAttribute("description", synonym);
                            root.AppendChild(synonymelement);
                        }
                    });
                }
            }
            return root;
        }
    }
}
