/*
 * Loads, holds and saves a verified document: its file name, type, option, status and pages, kept
 * as XML through the Util.Xml base. The constructor reads the file into a separate Xml object. The
 * document itself therefore starts with no nodes, and Save builds the Document root from the
 * stored values and pages. AllFields and GetFieldsAtPage hand out copies of the fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using BrireRex.Util;

namespace BrireRex.Binder.Verified
{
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

        /// <summary>
        /// Read-only reference: callers cannot swap the list, but they can add or remove pages in
        /// it.
        /// </summary>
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

        /// <summary>
        /// Collects copies from every page in page-list order. Clone is a memberwise copy, so each
        /// copy still shares its Position with the original.
        /// </summary>
        public List<Field> AllFields
        {
            get
            {
                var fields = new List<Field>();
                pages.ForEach(page =>
                {
                    fields.AddRange(page.SearchElements.Select(f => f.Clone()).ToList());
                });
                return fields;
            }
        }

      


        /// <summary>
        /// page is a zero-based list position, not the page's Index; an out-of-range value throws.
        /// </summary>
        public List<Field> GetFieldsAtPage(int page)
        {
            return pages[page].SearchElements.Select(f => f.Clone()).ToList();
        }
           

        public Document()
        {
            pages = new List<Page>();
        }



        public Document(string xmlPath, bool encrypted = true)
        {
            // A missing file gives an empty document with no path and null name, type, option and
            // status.
            if (!System.IO.File.Exists(xmlPath))
            {
                pages = new List<Page>();
                return;
            }
            this.path = xmlPath;
            var temp = new Xml();
            temp.Load(xmlPath, Document.MAINTAG, encrypted, encrypted);
            // FileName, Type and Option stay null when absent; Status falls back to empty.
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
                // XmlDocument takes only one declaration, and only as the first node; when this
                // append fails on a later save, the exception is ignored.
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

            // Pages are grouped by the pair of Index and page object, so only a page listed twice
            // as the same object is written once. Separate pages with the same Index are all
            // written, in list order.
            pages.GroupBy(p => new { p.Index, p }).Select(page => page.First()).ToList().ForEach(page =>
            {
                root.AppendChild(page.Export(this));
            });

            // The root is appended only when it is new, so a repeat save keeps a single root.
            if (this.GetElementsByTagName(MAINTAG).Count == 0)
            {
                this.AppendChild(root);
            }
            this.Save(path, Document.MAINTAG, encripty, hide);
        }
    }
}
