/*
 * Models a paragraph of recognised lines: an index, a bounding Location and a list of Line
 * objects. Its XML form is a "paragraph" element with index and location attributes and one child
 * per line. The XmlElement constructor reads back what Export writes, and Dispose passes down to
 * every line.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using BrireRex.Basic;
using BrireRex.Util.Pad;

namespace BrireRex.Binder.OCR
{
    public class Paragraph : IDisposable
    {
        private int index;
        private Location position;
        private List<Line> lines;
        public void Dispose()
        {
            if (lines != null)
                foreach (Line line in lines)
                    line.Dispose();
            GC.SuppressFinalize(this);
        }
        public int Index
        {
            get { return index; }
            set { index = value; }
        }
        public Location Location
        {
            get { return position; }
            set { position = value; }
        }
        public List<Line> Lines
        {
            get { return lines; }
            set { lines = value; }
        }
        public Paragraph(int _Index, Location _Posision, List<Line> _Lines)
        {
            index = _Index;
            position = _Posision;
            lines = _Lines;            
        }
        /// <summary>
        /// Collects every descendant "line" element. A location that cannot be read becomes all
        /// zeros, while a missing or non-numeric index throws.
        /// </summary>
        public Paragraph(XmlElement node)
        {
            lines = new List<Line>();
            index = int.Parse(node.GetAttribute("index"));
            position = new Location(node.GetAttribute("location"));
            foreach (XmlElement element in node.GetElementsByTagName("line"))
                lines.Add(new Line(element));
        }
        public XmlNode Export(XmlDocument context)
        {
            XmlElement paragraph = context.CreateElement("paragraph");
            paragraph.SetAttribute("index", index.ToString());
            paragraph.SetAttribute("location", position.ToString());
            foreach (Line line in lines)
            {
                paragraph.AppendChild(line.Export(context));
            }
            return paragraph;
        }
    }
}
