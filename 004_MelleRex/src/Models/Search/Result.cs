/*
 * An XML document holding a list of search Elements. Loading from a path collects Element nodes
 * into Elements, and Save rebuilds the document from that list under a SearchResult root. Root is
 * assigned only in Save, so it is null until the first save.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace MelleRex.Models.Search
{
    public class Result:XmlDocument, IDisposable
    {
        public List<Element> Elements;

        private XmlNode root;
        public XmlNode Root
        {
            get
            {
                return root;
            }
        }

        public void Dispose()
        {
            if (Elements != null)
            {
                foreach (Element metaElement in Elements)
                    metaElement.Dispose();
            }
            GC.SuppressFinalize(this);
        }
        public Result():base() 
        {
            Elements = new List<Element>();
        }
        public Result(string xmlPath)
        {
            Load(xmlPath);
            Elements = new List<Element>();
            // GetElementsByTagName searches all descendants, not only children of the root, so
            // nested Element nodes are collected too, in document order.
            foreach (XmlElement element in this.GetElementsByTagName("Element"))
            {
                Elements.Add(new Element(element));
            }
        }
        /// <summary>
        /// Builds the declaration and root from Elements on each call, replacing what the document
        /// held, so a loaded result or a second call saves the same way.
        /// </summary>
        public override void Save(string path)
        {
            this.RemoveAll();
            this.AppendChild(this.CreateXmlDeclaration("1.0", "UTF-8", "yes"));
            root = this.CreateElement("SearchResult");
            Elements.ForEach(element =>
            {
                root.AppendChild(element.AppendTo(this));
            });
            this.AppendChild(root);
            base.Save(path);
        }
    }
}
