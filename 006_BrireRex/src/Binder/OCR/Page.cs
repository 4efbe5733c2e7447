/*
 * Models one recognised page: its index, its full text, a list of areas, a list of barcodes, and
 * recognition start and finish stamps that can only be written. A page can be read from XML or
 * built from plain text as one area holding one paragraph of lines and words placed by character
 * column. It can also absorb another page and be exported to XML. Dispose passes down to every
 * area and barcode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using BrireRex.Basic;

namespace BrireRex.Binder.OCR
{
    public class Page : IDisposable
    {
        private int index;
        private string text;
        private List<Area> areas;
        private List<Barcode> barcodes;
        private string recognitionStart;
        private string recognitionFinish;
        public void Dispose()
        {
            if (areas != null)
                foreach (Area area in areas)
                    area.Dispose();
            if (barcodes != null)
                foreach (Barcode barcode in barcodes)
                    barcode.Dispose();
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// These stamps have no getters. Their values appear only as the recStarted and recFinished
        /// attributes in Export, and AppendPage sets the finish stamp.
        /// </summary>
        public string RecStart {set { recognitionStart = value; } }
        public string RecFinish { set { recognitionFinish = value; } }
        public int Index
        {
            get
            {
                return index;
            }
            set
            {
                index = value;
            }
        }
        public string Text
        {
            get { return text; }
            set { text = value; }
        }
        public List<Area> Areas 
        {
            get { return areas; }
            set { areas = value; }
        }
        public List<Barcode> Barcodes
        {
            get { return barcodes; }
            set { barcodes = value; }
        }
        public Page(int index)
        {
            this.index = index;
            areas = new List<Area>();
            barcodes = new List<Barcode>();
            text = string.Empty;
        }
        public Page(int _Index, string _Text, List<Area> _Areas, List<Barcode> _Barcodes)
        {
            index = _Index;
            areas = _Areas;
            text = _Text;
            barcodes = _Barcodes;
        }
        /// <summary>
        /// Takes the text from the first descendant "text" element, which must exist. It collects
        /// every descendant "barcode" and "area" element at any depth.
        /// </summary>
        public Page(System.Xml.XmlElement node)
        {
            text = node.GetElementsByTagName("text")[0].InnerText;
            index = int.Parse(node.GetAttribute("index"));
            barcodes = new List<Barcode>();
            foreach (XmlElement xmlBarcode in node.GetElementsByTagName("barcode")) 
                barcodes.Add(new Barcode(xmlBarcode));
            areas = new List<Area>();
            foreach (XmlElement xmlArea in node.GetElementsByTagName("area")) 
                Areas.Add(new Area(xmlArea));
        }
        public Page(string text)
        {
            this.text = text;
            index = 0;
            barcodes = new List<Barcode>();
            areas = new List<Area>();
            List<Paragraph> paragraphes = new List<Paragraph>();
            List<Line> lines = new List<Line>();
            int indexLine = 0;
            text.Split(new string[] { System.Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).ToList().ForEach((txtLine) => {
                List<Word> words = new List<Word>();
                int indexWord = 0;
                int left = 0;
                txtLine.Split(' ').ToList().ForEach((word) => {
                    if (word != null && word != string.Empty)
                    {
                        words.Add(new Word(indexWord, 100, new Location(indexLine, left + word.Length, indexLine, left), word));
                        indexWord++;
                        left = left + word.Length + 1;
                    }
                });
                // A line of only spaces has no words and is dropped like an empty line.
                if (words.Count == 0) return;
                // The line spans from its leftmost to its rightmost word. indexLine counts only
                // the lines that are kept, so it matches the line's position in the list.
                lines.Add(new Line(indexLine, new Location(indexLine, (int)words.Max(w => w.Location.Right), indexLine, (int)words.Min(w => w.Location.Left)), words));
                indexLine++;
            });
            // Text with no words yields a page with no areas. Otherwise one paragraph and one
            // area, both with index 1, take their top, bottom and left from the first line and
            // their right from the last line.
            if (lines.Count > 0)
            {
                paragraphes.Add(new Paragraph(1, new Location(lines.First().Location.Top, lines.Last().Location.Right, lines.First().Location.Bottom, lines.First().Location.Left), lines));
                areas.Add(new Area(1, new Location(paragraphes.First().Location.Top, paragraphes.Last().Location.Right, paragraphes.First().Location.Bottom, paragraphes.First().Location.Left), paragraphes));
            }
        }
        /// <summary>
        /// Moves the other page's areas into this one, shifting their indexes by the area count
        /// before the merge. With 3 areas here, incoming indexes 1 and 2 become 4 and 5. The
        /// incoming Area objects are changed in place and shared between both pages. Barcodes are
        /// added the same way, the texts are joined with a line of dashes between newlines, and
        /// RecFinish is set to the current UTC time.
        /// </summary>
        public void AppendPage(Page page)
        {
            RecFinish = DateTime.UtcNow.ToString();
            var areaIndex = Areas.Count;
            page.Areas?.ForEach((Area area) =>
            {
                area.Index = areaIndex + area.Index;
                Areas.Add(area);
            });
            page.Barcodes?.ForEach((Barcode barcode) => {
                if (Barcodes == null)
                    Barcodes = new List<Barcode>();
                Barcodes.Add(barcode);
            });
            Text += "\n-------\n";
            Text += page.Text;
        }
        /// <summary>
        /// Rebuilds text from the structure by joining every line's Text with newlines, area by
        /// area and paragraph by paragraph. Word spacing therefore comes from Line.Text rather than
        /// from the stored text.
        /// </summary>
        public string TagsAsText()
        {
            return string.Join("\n", areas.SelectMany(a=>a.Paragraphes, (a, p) => new { a, p }).
                SelectMany(a => a.p.Lines, (a, l) => l.Text).ToArray());
        }
        /// <summary>
        /// Children are written in the order barcodes, areas, text. The XmlElement constructor
        /// finds them by tag name at any depth, so this order does not matter when reading back.
        /// </summary>
        public XmlNode Export(XmlDocument context)
        {
            XmlElement page = context.CreateElement("page");
            page.SetAttribute("index", index.ToString());
            page.SetAttribute("recStarted", recognitionStart);
            page.SetAttribute("recFinished", recognitionFinish);
            XmlElement text = context.CreateElement("text");
            text.InnerText = this.text;
            XmlElement barcodes = context.CreateElement("barcodes");
            if (this.barcodes != null)
                foreach (Barcode barcode in this.barcodes)
                    barcodes.AppendChild(barcode.Export(context));
            XmlElement areas = context.CreateElement("areas");
            foreach (Area area in this.areas)
                areas.AppendChild(area.Export(context));
            page.AppendChild(barcodes);
            page.AppendChild(areas);
            page.AppendChild(text);
            return page;
        }
    }

}
