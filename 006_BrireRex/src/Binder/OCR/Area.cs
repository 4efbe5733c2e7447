/*
 * Holds one OCR text block: its index within the page, its location and its paragraphs. An area is
 * built in one of three ways: directly, from an XML "area" element, or by the OCR Document's HTML
 * loader. Export writes the same element shape that the XML constructor reads, so a saved area
 * loads back with the same index, location and paragraphs.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace BrireRex.Binder.OCR
{
    public class Area : IDisposable
    {
        private int index;
        private BrireRex.Basic.Location position;
        private List<Paragraph> paragraphes;

        /// <summary>
        /// Disposes each paragraph and skips a null list.
        /// </summary>
        public void Dispose()
        {
            if (paragraphes != null)
            {
                foreach (var paragraph in paragraphes)
                    paragraph.Dispose();
            }

            GC.SuppressFinalize(this);
        }


        public int Index
        {
            get { return index; }
            set {index = value; }
        }

        public BrireRex.Basic.Location Location
        {
            get { return position; }
            set { position = value; }
        }

        public List<Paragraph> Paragraphes
        {
            get { return paragraphes; }
            set { paragraphes = value; }
        }

        public Area(int _Index, BrireRex.Basic.Location _Posision, List<Paragraph> _Paragraphes)
        {
            index = _Index;  
            position = _Posision;
            paragraphes = _Paragraphes;
        }

        public Area(XmlElement node)
        {
            paragraphes = new List<Paragraph>();
            // The index attribute is required: a missing or non-numeric value makes int.Parse
            // throw.
            index = int.Parse(node.GetAttribute("index"));
            position = new BrireRex.Basic.Location(node.GetAttribute("location"));
            // GetElementsByTagName searches all descendants, so nested paragraph elements are
            // collected too.
            foreach (XmlElement item in node.GetElementsByTagName("paragraph"))
            {
                paragraphes.Add(new Paragraph(item));
            }
        }

        public XmlNode Export(XmlDocument context)
        {
            var root = context.CreateElement("area");
            root.SetAttribute("index", index.ToString());
            root.SetAttribute("location", position.ToString());

            foreach (var paragraph in paragraphes)
            {
                root.AppendChild(paragraph.Export(context));
            }
            return root;
        }
    }
}
