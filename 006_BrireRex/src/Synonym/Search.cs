/*
 * Holds the words of one search block. The constructor reads word elements found under a search
 * child of the given node, and Export writes them back inside a new search element, so a block
 * written by Export under a parent is read back from that parent.
 */
using System.Collections.Generic;
using System.Xml;

namespace BrireRex.Synonym {
    public class Search {
        private List<Word> words;
        public List<Word> Words {
            get { return words; }
            set { words = value; }
        }
        public Search(XmlElement node) {
            this.words = new List<Word>();
            foreach (XmlNode element in node.SelectNodes("search/word")) {
                this.words.Add(new Word(element));
            }
        }
        public XmlNode Export(XmlDocument document) {
            XmlElement root = document.CreateElement($"search");
            {
                if (this.words.Count > 0) {
                    this.words.ForEach(word => {
                        root.AppendChild(word.Export(document));
                    });
                }
            }
            return root;
        }
    }
}
