/*
 * Models one recognised word: its index within its line, a quality score, a bounding Location and
 * its text. Export writes a "word" element whose index, quality and location attributes and inner
 * text are exactly what the XmlElement constructor reads back. The location is stored in its
 * "top;right;bottom;left" string form. Dispose only suppresses finalization.
 */
using System;
using System.Xml;
using BrireRex.Basic;
using BrireRex.Util.Pad;

namespace BrireRex.Binder.OCR
{
    public class Word : IDisposable
    {
        private int index;
        private int quality;
        private Location position;
        private string text;
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
        public int Index {
            get {
                return index;
            }
            set {
                index = value;
            }
        }
        public int Quality
        {
            get
            {
                return quality;
            }
            set
            {
                quality = value;
            }
        }
        public Location Location
        {
            get
            {
                return position;
            }
            set
            {
                position = value;
            }
        }
        public string Text 
        {
            get
            {
                return text;
            }
            set { 
                text = value; 
            } 
        }
        public Word(int _Index, int _Quality, Location _Position, string _Text)
        {
            index = _Index;
            quality = _Quality;
            position = _Position;
            text = _Text;
        }
        /// <summary>
        /// Index and quality must be integer attributes, or parsing throws, while a location text
        /// that cannot be read becomes all-zero edges.
        /// </summary>
        public Word(XmlElement node)
        {
            index = int.Parse(node.GetAttribute("index"));
            quality = int.Parse(node.GetAttribute("quality"));
            position = new Location(node.GetAttribute("location"));
            text = node.InnerText;
        }

        public XmlNode Export(XmlDocument context)
        {
            XmlElement word = context.CreateElement("word");
            word.SetAttribute("index", index.ToString());
            word.SetAttribute("quality", quality.ToString());
            word.SetAttribute("location", position.ToString());
            word.InnerText = text;
            return word;
        }
    }
}
