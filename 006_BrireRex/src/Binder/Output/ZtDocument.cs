using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace BrireRex.Binder.Output
{
    
    public class Page : IDisposable
    {
        public void Dispose()
        {
            if (SearchElements != null)
            {
                foreach (var field in SearchElements)
                    field.Dispose();
            }

            GC.SuppressFinalize(this);
        }


        public ConcurrentBag<Field> SearchElements { get; set; }

        public ConcurrentBag<Field> Header
        {
            get
            {
                // Returns a new bag built on each read. Adding to it does not change
                // SearchElements.
                return new ConcurrentBag<Field>(SearchElements.Cast<Field>().Where(field => field.FullName.StartsWith("SearchElements.Header")));
            }
        }

        public ConcurrentBag<Field> Footer
        {
            get
            {
                return new ConcurrentBag<Field>(SearchElements.Cast<Field>().Where(field => field.FullName.StartsWith("SearchElements.Footer")));
            }
        }

        public ConcurrentBag<Field> Fields
        {
            get
            {
                return new ConcurrentBag<Field>(SearchElements.Cast<Field>().Where(field => field.FullName.StartsWith("SearchElements.Fields")));
            }
        }

        public string FullText { get; set; }

      
        public int Rotation { get; set; }

        public int Index { get; set; }

        public string Status { get; set; }

        public string Type { get; set; }

        public Page()
        {
            SearchElements = new ConcurrentBag<Field>();
            Rotation = 0;
            Status = string.Empty;
            Type = string.Empty;
            FullText = string.Empty;
        }

        public Page(string fullText, int rotation, int index, string status, string type, ConcurrentBag<Field> searchElements)
        {
            SearchElements = searchElements;
            FullText = fullText;
            Rotation = rotation;
            Index = index;
            Status = status;
            Type = type;
        }

        public Page(string text)
        {
            FullText = text;
            SearchElements = new ConcurrentBag<Field>();
            Rotation = 0;
            Status = string.Empty;
            Type = string.Empty;
        }
        public Page(XmlElement element)
        {
            SearchElements = new ConcurrentBag<Field>();

            Type = element.Attributes["Type"]?.Value ?? string.Empty;
            // Index and Rotation are required attributes; a missing one throws. Type and Status
            // fall back to empty.
            Index = int.Parse(element.Attributes["Index"].Value);
            Rotation = int.Parse(element.Attributes["Rotation"].Value);
            Status = element.Attributes["Status"]?.Value ?? string.Empty;
            // Throws if the page has no "fields" child. An empty "fields" element gives a page
            // with no fields.
            var nodes = element.SelectSingleNode("fields").ChildNodes;
            if (nodes.Count != 0)
            {
                // Fields are added from up to four threads at once, which is why SearchElements is
                // a ConcurrentBag here. The bag's order is not the XML order.
                var workNodes = new ConcurrentBag<XmlElement>(nodes.Cast<XmlElement>());
                System.Threading.Tasks.Parallel.ForEach(workNodes, new System.Threading.Tasks.ParallelOptions
                {
                    MaxDegreeOfParallelism = 4
                }, item =>
                {
                    SearchElements.Add(new Field(item));
                });
            }
        }

        public XmlElement Export(XmlDocument context)
        {

            var page = context.CreateElement($"page");
            var items = context.CreateElement($"fields");

            page.SetAttribute("Type", Type);
            page.SetAttribute("Index", Index.ToString());
            page.SetAttribute("Rotation", Rotation.ToString());
            page.SetAttribute("Status", Status);

            // Fields with Exportable false are dropped, so they are lost after a save and reload.
            foreach (var field in SearchElements)
                if (field.Exportable)
                    items.AppendChild(field.Export(context));

            page.AppendChild(items);

            return page;
        }

        public Page Clone()
        {
            // Each field is copied shallowly with MemberwiseClone, so Position is still shared
            // with the original.
            return new Page(FullText, Rotation, Index, Status, Type, new ConcurrentBag<Field>(SearchElements.Select(f => f.Clone())));
        }
    }
}


namespace BrireRex.Binder.Verified
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using BrireRex.Util;

    public class Document : Xml, IDisposable
    {

        private const string MAINTAG = "Document";

        private string fileName;
        private string path;
        private string type;
        private List<Page> pages;
        private string option;
        private string status;

        public void Dispose()
        {
            if (pages != null)
            {
                foreach (var page in pages)
                    page.Dispose();
            }

            GC.SuppressFinalize(this);
        }


        public string FileName
        {
            get => fileName;
            set
            {
                fileName = value;
            }
        }

        public string Type
        {
            get => type;
            set
            {
                type = value;
            }
        }

        public List<Page> Pages { get => pages;  }

        public string Option
        {
            get => option;
            set
            {
                option = value;
            }
        }

        public string Status
        {
            get => status;
            set
            {
                status = value;
            }
        }

        public List<Field> AllFields
        {
            get
            {
                var fields = new List<Field>();
                pages.ForEach(page =>
                {
                    // Returns shallow copies. Changing a copy's Value leaves the page untouched,
                    // but a shared Position object is the same instance.
                    fields.AddRange(page.SearchElements.Select(f => f.Clone()).ToList());
                });
                return fields;
            }
        }

      


        public List<Field> GetFieldsAtPage(int page)
        {
            // The page argument is a list position, not Page.Index. An out-of-range value throws.
            return pages[page].SearchElements.Select(f => f.Clone()).ToList();
        }
           

        public Document()
        {
            pages = new List<Page>();
        }



        public Document(string xmlPath, bool encrypted = true)
        {
            // A missing file yields an empty document with no path, type or status, not an
            // exception.
            if (!System.IO.File.Exists(xmlPath))
            {
                pages = new List<Page>();
                return;
            }
            this.path = xmlPath;
            var temp = new Xml();
            // The encrypted flag is passed for both of the last two load parameters, so an
            // encrypted file is also treated as hidden.
            temp.Load(xmlPath, Document.MAINTAG, encrypted, encrypted);
            this.fileName = temp.SelectSingleNode(Document.MAINTAG).Attributes["FileName"]?.Value;
            this.type = temp.SelectSingleNode(Document.MAINTAG).Attributes["Type"]?.Value;
            this.option = temp.SelectSingleNode(Document.MAINTAG).Attributes["Option"]?.Value;
            this.status = temp.SelectSingleNode(Document.MAINTAG).Attributes["Status"]?.Value ?? string.Empty;

            pages = new List<Page>();
            foreach (XmlElement element in temp.GetElementsByTagName("page"))
            {
                pages.Add(new Page(element));
            }
        }

        public void Save(string path, bool encripty = true, bool hide = true)
        {
            try
            {
                // A second declaration throws on a repeated save. The empty catch lets Save be
                // called more than once on the same instance.
                this.AppendChild(this.CreateXmlDeclaration("1.0", "UTF-8", "yes"));
            }
            catch
            {

            }

            var root = this.GetElementsByTagName(MAINTAG).Item(0) ?? this.CreateElement(MAINTAG);
            root.RemoveAll();
            // RemoveAll also clears the root's attributes; the four the loader reads are set again.
            ((XmlElement)root).SetAttribute("FileName", fileName);
            ((XmlElement)root).SetAttribute("Type", type);
            ((XmlElement)root).SetAttribute("Option", option);
            ((XmlElement)root).SetAttribute("Status", status);

            // The grouping key includes the page object itself, so only the same instance listed
            // twice collapses. Two different pages with equal Index are both written.
            pages.GroupBy(p => new { p.Index, p }).Select(page => page.First()).ToList().ForEach(page =>
            {
                root.AppendChild(page.Export(this));
            });

            // The root is only attached when the document has none yet. On later saves the
            // existing root is cleared and refilled in place.
            if (this.GetElementsByTagName(MAINTAG).Count == 0)
            {
                this.AppendChild(root);
            }
            this.Save(path, Document.MAINTAG, encripty, hide);
        }
    }

    public class Field : IDisposable
    {
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
        public string Name { get; set; }
        public string FullName { get; set; }
        public string Type { get; set; }
        public string Value { get; set; }
        public int Quality { get; set; }
        public BrireRex.Basic.Location Position { get; set; }
        /// <summary>
        /// Throws when Position is null.
        /// </summary>
        public string Location => Position.ToString();
        public bool Exportable { get; set; }
        public bool Verifiable { get; set; }
        public bool isFound { get; set; }

     
        public string TypeConst
        {
            get
            {
                return "STR";
            }
        }

        public Field(string Name, string FullName, string Type, bool export, bool verify, bool isFound = false, string Value = "", int Quality = 0, BrireRex.Basic.Location Location = null)
        {
            this.Name = Name;
            this.FullName = FullName;
            this.Type = Type;
            this.Value = Value;
            this.Quality = Quality;
            this.Position = Location;
            this.isFound = isFound;
            Exportable = export;
            Verifiable = verify;
        }

        public Field(XmlElement element)
        {
            this.Name = element.GetAttribute("Name");
            this.FullName = element.GetAttribute("FullName");
            this.Type = element.GetAttribute("Type");
            // Quality, Location, Exportable and isFound are required. An empty or missing value
            // makes Parse throw. Verifiable alone defaults to False.
            this.Quality = int.Parse(element.GetAttribute("Quality"));
            this.Position = new BrireRex.Basic.Location(element.GetAttribute("Location"));
            this.Value = element.InnerText;
            this.Exportable = bool.Parse(element.GetAttribute("Exportable"));

            this.Verifiable = bool.Parse((element.GetAttribute("Verifiable") != string.Empty ? element.GetAttribute("Verifiable") : "False"));
            this.isFound = bool.Parse(element.GetAttribute("isFound"));
        }

        public XmlElement Export(XmlDocument context)
        {
            var element = context.CreateElement("field");
            element.SetAttribute("Name", Name);
            element.SetAttribute("FullName", FullName);
            element.SetAttribute("Type", Type);
            element.SetAttribute("Quality", Quality.ToString());
            // A null Position is written as an empty attribute, and that empty value is then
            // handed to Location's parser when read back.
            element.SetAttribute("Location", Position?.ToString());
            element.InnerText = Value;
            element.SetAttribute("Exportable", Exportable.ToString());
            element.SetAttribute("Verifiable", Verifiable.ToString());
            element.SetAttribute("isFound", isFound.ToString());
            return element;
        }

        public Field Clone()
        {
            // Shallow copy. Position is shared between the clone and the original.
            return (Field)this.MemberwiseClone();
        }
    }

    public class Page : IDisposable
    {
        public void Dispose()
        {
            if (SearchElements != null)
            {
                foreach (var field in SearchElements)
                    field.Dispose();
            }

            GC.SuppressFinalize(this);
        }


        public List<Field> SearchElements { get; set; }
        public List<Field> Header
        {
            get
            {
                // Fields are grouped by the prefix of FullName, e.g. "SearchElements.Header.Date"
                // falls under Header. A null FullName throws here.
                return SearchElements.Cast<Field>().Where(field => field.FullName.StartsWith("SearchElements.Header")).ToList();
            }
        }

        public List<Field> Footer
        {
            get
            {
                return SearchElements.Cast<Field>().Where(field => field.FullName.StartsWith("SearchElements.Footer")).ToList();
            }
        }

        public List<Field> Fields
        {
            get
            {
                return SearchElements.Cast<Field>().Where(field => field.FullName.StartsWith("SearchElements.Fields")).ToList();
            }
        }

        public string FullText { get; set; }
       
        public int Rotation { get; set; }
        public int Index { get; set; }
        public string Status { get; set; }
        public string Type { get; set; }

        public Page()
        {
            SearchElements = new List<Field>();
            Rotation = 0;
            Status = string.Empty;
            Type = string.Empty;
            FullText = string.Empty;
        }

        public Page(string text)
        {
            FullText = text;
            SearchElements = new List<Field>();
            Rotation = 0;
            Status = string.Empty;
            Type = string.Empty;
        }
        public Page(XmlElement element)
        {
            SearchElements = new List<Field>();
            Type = element.Attributes["Type"]?.Value ?? string.Empty;
            Index = int.Parse(element.Attributes["Index"].Value);
            Rotation = int.Parse(element.Attributes["Rotation"].Value);
            Status = element.Attributes["Status"]?.Value ?? string.Empty;
            var nodes = element.SelectSingleNode("fields");
            // Throws if "fields" is missing. Each child must be an element, since the cast fails
            // on comments or text nodes.
            foreach (XmlElement node in nodes)
            {
                SearchElements.Add(new Field(node));
            }
        }

        public XmlElement Export(XmlDocument context)
        {

            var page = context.CreateElement($"page");
            var items = context.CreateElement($"fields");

            page.SetAttribute("Type", Type);
            page.SetAttribute("Index", Index.ToString());
            page.SetAttribute("Rotation", Rotation.ToString());
            page.SetAttribute("Status", Status);

            foreach (var field in SearchElements)
                if (field.Exportable)
                    items.AppendChild(field.Export(context));

            page.AppendChild(items);

            return page;
        }
    }
 

}


namespace BrireRex.Binder.Simple
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;

    public class Archive
    {
        public Archive(string owner, string id)
        {
            Owner = owner;
            Id = id;
            Documents = new List<Document>();
        }

        public string Owner { get; set; }
        public string Id { get; set; }
        public List<Document> Documents { get; set; }

    }
    public class Document
    {
        public Document(string type)
        {
            Type = type;
            Fields = new List<Field>();
        }

        public string Type { get; set; }
        public List<Field> Fields { get; set; }
  
    }
    public class Field
    {
        public Field(string name, string type, string value, string status, string location)
        {
            Name = name;
            Type = type;
            Value = value;
            Status = status;
            Location = location;
        }
        public string Name { get; set; }
        public string Type { get; set; }
        public string Value { get; set; }
          
        public string Status { get; set; }
        public string Location { get; set; }

       
    }
 }

namespace BrireRex.Binder.OCR
{

    using HtmlAgilityPack;
    using System.Collections.Generic;
    using System.Web;
    using System.Xml;

    public class Area : IDisposable
    {
        private int index;
        private BrireRex.Basic.Location position;
        private List<Paragraph> paragraphes;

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
            index = int.Parse(node.GetAttribute("index"));
            position = new BrireRex.Basic.Location(node.GetAttribute("location"));
            foreach (XmlElement item in node.GetElementsByTagName("paragraph"))
            {
                paragraphes.Add(new Paragraph(item));
            }
        }

        public XmlNode Export(XmlDocument context)
        {
            var root = context.CreateElement("area");
            root.SetAttribute("index", index.ToString());
            // Throws if Location was never set.
            root.SetAttribute("location", position.ToString());

            foreach (var paragraph in paragraphes)
            {
                root.AppendChild(paragraph.Export(context));
            }
            return root;
        }
    }

    public class Barcode:IDisposable
    {
        private string value;
        private string type;
        private float confidence;
        private BrireRex.Basic.Location position;

       
        public void Dispose()
        {
            if (position != null) position.Dispose();

            GC.SuppressFinalize(this);
        }

        public string Value { get { return value; } set { this.value = value; } }

        public string Type { get { return type; } set { type = value; } }

        public float Confidence { get { return confidence; } set { confidence = value; } }

        public BrireRex.Basic.Location Location { get { return position; } set { position = value; } }

        public XmlNode Export(XmlDocument context)
        {
            var elem = context.CreateElement("barcode");
            elem.SetAttribute("type", type.ToString());
            // Uses the current culture, so the value written can fail float.Parse on a machine
            // with a different decimal separator.
            elem.SetAttribute("confidence", confidence.ToString());
            elem.SetAttribute("location", position.ToString());
            elem.InnerText = value;

            return elem;
        }

        public Barcode()
        {

        }
        public Barcode(XmlElement element)
        {
            type = element.GetAttribute("type");
            confidence = float.Parse(element.GetAttribute("confidence"));
            position = new Basic.Location(element.GetAttribute("location"));
            value = element.InnerText;
        }
    }

    public class Document : Util.Xml, IDisposable
    {
        private const string MAINTAG = "Document";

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
        /// Returns null for an index out of range instead of throwing.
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
                    // IndexOf returns the first equal string, so two identical HTML pages both
                    // take the text of the first one. Page numbering restarts at 0 for each HTML
                    // string.
                    Pages.Add(loadPage(_page, page, txtDocument[htmlDocument.IndexOf(documentTemp)], barcodes));
                    _page++;
                }
            }
           
        }
        public Document(string htmlDocument, string txtDocument, List<Barcode> barcodes)
        {
            pages = new List<Page>();
            var htmlDoc = new HtmlDocument();
            htmlDoc.LoadHtml(htmlDocument);
            var bodies = htmlDoc.DocumentNode.SelectNodes("//body");
            int _page = 0;
            // Page numbers keep counting across bodies, so pages in a second body continue from
            // the last index of the first.
            foreach (HtmlNode body in bodies)
            {
                foreach (var page in body.SelectNodes("div"))
                {
                    Pages.Add(loadPage(_page, page, txtDocument, barcodes));
                    _page++;
                }
            }

        }

        /// <summary>
        /// Retries every 500 ms with no limit and recurses on each attempt. A file that never loads
        /// keeps waiting and eventually overflows the stack.
        /// </summary>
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
                this.AppendChild(this.CreateXmlDeclaration("1.0", "UTF-8", "yes"));
            }
            catch
            {

            }

            var root = this.GetElementsByTagName(MAINTAG).Item(0) ?? this.CreateElement(MAINTAG);
            root.RemoveAll();

            // Pages are written in ascending Index order, whatever their order in the list.
            pages.OrderBy(page => page.Index).ToList().ForEach(page =>
            {
                root.AppendChild(page.Export(this));
            });
            // AppendChild is called even when the root already exists. Appending an existing child
            // moves it, so the root stays single.
            this.AppendChild(root);
            this.Save(path, Document.MAINTAG, encripty, hide);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                throw;
            }
        }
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
            // Saves to the path this document was loaded from. A document that was built from HTML
            // has no path set.
            this.Save(path, Document.MAINTAG, encripty, hide);
        }
        private Page loadPage(int index, HtmlNode info, string text, List<Barcode> barcodes)
        {
            string[] bbox = info.Attributes["title"].Value.ToString().Split(';');

            List<Area> list = new List<Area>();
            int i = 0;
            // Any failure while loading areas is swallowed. The page is still built with the areas
            // that loaded before the failure, so a bad area silently truncates the page.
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
            return new Page(index, text, list, barcodes);
        }

        private Area loadArea(int index, HtmlNode info)
        {
            string[] bbox = info.Attributes["title"].Value.ToString().Split(';');
            List<Paragraph> list = new List<Paragraph>();
            int i = 0;
            // SelectNodes returns null when nothing matches, so an area with no p children throws
            // here. The same holds for lines and words.
            foreach (HtmlNode node in info.SelectNodes("p"))
            {
                list.Add(loadParagraph(i, node));
                i += 1;
            }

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
            string[] bbox = info.Attributes["title"].Value.ToString().Split(';');
            List<Line> list = new List<Line>();
            int i = 0;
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
            string[] bbox = info.Attributes["title"].Value.ToString().Split(';');
            List<Word> list = new List<Word>();
            int i = 0;
            // Words are the span children of a line span. A line whose words are not spans throws
            // here.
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
            string[] bbox = info.Attributes["title"].Value.ToString().Split(';');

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
