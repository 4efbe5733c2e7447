/*
 * Builds a page-by-page OCR result from hOCR-style HTML, or reloads one from XML, and saves it
 * back as XML through the Util.Xml base. Each top-level div in a body becomes a Page, each div
 * inside it an Area, each p a Paragraph, each span in a paragraph a Line and each span in a line a
 * Word. Boxes are read from the title attributes. Every page is given the full text and barcode
 * list passed in. Save rebuilds the single Document root from the pages, in Index order, each time
 * it runs.
 */
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Xml;

namespace BrireRex.Binder.OCR
{
    public class Document : Util.Xml, IDisposable
    {
        /// <summary>
        /// Root element name passed to the Util.Xml load and save calls.
        /// </summary>
        private const string MAINTAG = "Document";

        /// <summary>
        /// Set only by the XML constructor; the parameterless Save writes to this path.
        /// </summary>
        private string path;
        private string fileName;

        private List<Page> pages;

        public string FileName { get => fileName; set => fileName = value; }

        public List<Page> Pages
        {
            get
            {
                return pages;
            }

            set
            {
                pages = value;
            }
        }

        /// <summary>
        /// Returns null instead of throwing when index is outside the page list.
        /// </summary>
        public Page PageAt(int index)
        {
            return Pages.ElementAtOrDefault(index);
        }
        public void Dispose()
        {
            if (pages != null)
            {
                foreach (var page in pages)
                    page.Dispose();
            }
            GC.SuppressFinalize(this);
        }


        public Document()
        {
            pages = new List<Page>();
        }

        /// <summary>
        /// The two string lists are read in parallel. The text for each HTML string is found with
        /// IndexOf, so two equal HTML strings both get the text of the first. Page indexes restart
        /// at 0 for each HTML string: two strings of 2 and 3 pages give indexes 0, 1, 0, 1, 2.
        /// </summary>
        public Document(List<string> htmlDocument, List<string> txtDocument, List<Barcode> barcodes)
        {
            pages = new List<Page>();
            foreach (string documentTemp in htmlDocument)
            {
                var htmlDoc = new HtmlDocument();
                htmlDoc.LoadHtml(documentTemp);
                var body = htmlDoc.DocumentNode.SelectSingleNode("//body");
                int _page = 0;
                foreach (var page in body.SelectNodes("div"))
                {
                    Pages.Add(loadPage(_page, page, txtDocument[htmlDocument.IndexOf(documentTemp)], barcodes));
                    _page++;
                }
            }
           
        }
        /// <summary>
        /// Page indexes run on across every body in the HTML, so two bodies of 2 and 3 pages give
        /// indexes 0 to 4.
        /// </summary>
        public Document(string htmlDocument, string txtDocument, List<Barcode> barcodes)
        {
            pages = new List<Page>();
            var htmlDoc = new HtmlDocument();
            htmlDoc.LoadHtml(htmlDocument);
            var bodies = htmlDoc.DocumentNode.SelectNodes("//body");
            int _page = 0;
            foreach (HtmlNode body in bodies)
            {
                foreach (var page in body.SelectNodes("div"))
                {
                    Pages.Add(loadPage(_page, page, txtDocument, barcodes));
                    _page++;
                }
            }

        }

        private void LoadXmlDoc(string path)
        {
            try
            {

                this.Load(path, Document.MAINTAG, true, true);
            }
            catch
            {
                System.Threading.Thread.Sleep(500);
                LoadXmlDoc(path);
            }
        }

        /// <summary>
        /// Reads the XML into the base document and builds a Page from every page element anywhere
        /// in it. The encrypted value is passed as both flags of Util.Xml.Load.
        /// </summary>
        public Document(string xmlPath, bool encrypted = true)
        {
            this.path = xmlPath;
            this.Load(xmlPath, Document.MAINTAG, encrypted, encrypted);

            pages = new List<Page>();

            foreach (XmlElement element in this.GetElementsByTagName("page"))
            {
                Pages.Add(new Page(element));
            }
        }

        public void Save(string path, bool encripty = true, bool hide = true)
        {
            // Failures during save are written to the console and rethrown, so a caller can tell
            // that the file was not written.
            try { 
            try
            {
                // XmlDocument takes only one declaration, and only as the first node, so on a
                // repeat save this append throws and the exception is ignored.
                this.AppendChild(this.CreateXmlDeclaration("1.0", "UTF-8", "yes"));
            }
            catch
            {

            }

            // Reuses the existing root if there is one; RemoveAll drops its old pages so they are
            // not written twice.
            var root = this.GetElementsByTagName(MAINTAG).Item(0) ?? this.CreateElement(MAINTAG);
            root.RemoveAll();

            pages.OrderBy(page => page.Index).ToList().ForEach(page =>
            {
                root.AppendChild(page.Export(this));
            });
            // AppendChild on a node already in the document moves it to the end rather than adding
            // a copy.
            this.AppendChild(root);
            this.Save(path, Document.MAINTAG, encripty, hide);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                throw;
            }
        }
        /// <summary>
        /// Same steps as Save(path), but writes to the path the XML constructor loaded from and
        /// does not report failures on the console.
        /// </summary>
        public void Save(bool encripty = true, bool hide = true)
        {
            try
            {
                this.AppendChild(this.CreateXmlDeclaration("1.0", "UTF-8", "yes"));
            }
            catch
            {

            }

            var root = this.GetElementsByTagName(MAINTAG).Item(0) ?? this.CreateElement(MAINTAG);
            root.RemoveAll();

            pages.OrderBy(page => page.Index).ToList().ForEach(page =>
            {
                root.AppendChild(page.Export(this));
            });
            this.AppendChild(root);
            this.Save(path, Document.MAINTAG, encripty, hide);
        }
        private Page loadPage(int index, HtmlNode info, string text, List<Barcode> barcodes)
        {
            string[] bbox = info.Attributes["title"].Value.Split(';');

            List<Area> list = new List<Area>();
            int i = 0;
            // An exception while reading areas ends the loop; the page keeps the areas read before
            // it and is still returned.
            try
            {
                if (info != null)
                {
                    HtmlNodeCollection collection = info.SelectNodes("div");
                    if (collection != null)
                    {
                        foreach (HtmlNode node in collection)
                        {
                            list.Add(loadArea(i, node));
                            i += 1;
                        }
                    }
                }
            }
            catch
            {
                
            }
            // Every page gets the whole text and the whole barcode list, not a per-page share.
            return new Page(index, text, list, barcodes);
        }

        private Area loadArea(int index, HtmlNode info)
        {
            string[] bbox = info.Attributes["title"].Value.Split(';');
            List<Paragraph> list = new List<Paragraph>();
            int i = 0;
            // SelectNodes("p") takes the direct child paragraphs. HtmlAgilityPack returns null
            // when there are none, and this foreach then throws; loadPage catches the exception.
            foreach (HtmlNode node in info.SelectNodes("p"))
            {
                list.Add(loadParagraph(i, node));
                i += 1;
            }

            // The title must start with "bbox" followed by four integers separated by single
            // spaces. For "bbox 10 20 300 40; x_wconf 95" the split gives 10, 20, 300, 40, and
            // Location receives 20, 300, 40, 10: the second, third and fourth numbers, then the
            // first.
            return new Area(index,
               new Basic.Location(
                  int.Parse(bbox[0].Replace("bbox", string.Empty).Trim().Split(' ')[1]),
                  int.Parse(bbox[0].Replace("bbox", string.Empty).Trim().Split(' ')[2]),
                  int.Parse(bbox[0].Replace("bbox", string.Empty).Trim().Split(' ')[3]),
                  int.Parse(bbox[0].Replace("bbox", string.Empty).Trim().Split(' ')[0])
                  ),
              list
              );

        }

        private Paragraph loadParagraph(int index, HtmlNode info)
        {
            string[] bbox = info.Attributes["title"].Value.Split(';');
            List<Line> list = new List<Line>();
            int i = 0;
            // A paragraph's child spans are its lines; loadLine reads the spans nested inside each
            // line as words.
            foreach (HtmlNode node in info.SelectNodes("span"))
            {
                list.Add(loadLine(i, node));
                i += 1;
            }


            return new Paragraph(index,
               new Basic.Location(
                  int.Parse(bbox[0].Replace("bbox", string.Empty).Trim().Split(' ')[1]),
                  int.Parse(bbox[0].Replace("bbox", string.Empty).Trim().Split(' ')[2]),
                  int.Parse(bbox[0].Replace("bbox", string.Empty).Trim().Split(' ')[3]),
                  int.Parse(bbox[0].Replace("bbox", string.Empty).Trim().Split(' ')[0])
                  ),
              list
              );
        }

        private Line loadLine(int index, HtmlNode info)
        {
            string[] bbox = info.Attributes["title"].Value.Split(';');
            List<Word> list = new List<Word>();
            int i = 0;
            foreach (HtmlNode node in info.SelectNodes("span"))
            {
                list.Add(loadWord(i, node));
                i += 1;
            }
            return new Line(index,
               new Basic.Location(
                  int.Parse(bbox[0].Replace("bbox", string.Empty).Trim().Split(' ')[1]),
                  int.Parse(bbox[0].Replace("bbox", string.Empty).Trim().Split(' ')[2]),
                  int.Parse(bbox[0].Replace("bbox", string.Empty).Trim().Split(' ')[3]),
                  int.Parse(bbox[0].Replace("bbox", string.Empty).Trim().Split(' ')[0])
                  ),
              list
              );
        }

        private Word loadWord(int index, HtmlNode info)
        {
            string[] bbox = info.Attributes["title"].Value.Split(';');

            // The second part of the title carries the confidence: " x_wconf 95" loses its
            // keyword, and int.Parse ignores the surrounding spaces, giving 95. The word text is
            // HTML-decoded, so &amp; becomes &.
            return new Word(index,
                int.Parse(bbox[1].Replace("x_wconf", string.Empty)),
                new Basic.Location(
                  int.Parse(bbox[0].Replace("bbox", string.Empty).Trim().Split(' ')[1]),
                  int.Parse(bbox[0].Replace("bbox", string.Empty).Trim().Split(' ')[2]),
                  int.Parse(bbox[0].Replace("bbox", string.Empty).Trim().Split(' ')[3]),
                  int.Parse(bbox[0].Replace("bbox", string.Empty).Trim().Split(' ')[0])
                  ),
               HttpUtility.HtmlDecode( info.InnerText)
              );
        }

    }
}
