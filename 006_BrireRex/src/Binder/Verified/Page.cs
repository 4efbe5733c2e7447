/*
 * Holds one page's metadata and its list of Field objects. A page is built empty, from text, or
 * from a page XML element, and Export writes it back out. When reading XML, Type and Status are
 * optional attributes, Index and Rotation are required integers, and each element under the fields
 * child becomes one Field. Export writes the same four attributes but only the fields whose
 * Exportable is true. Header, Footer and Fields are new filtered copies of SearchElements, chosen
 * by FullName prefix, and Dispose disposes every field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace BrireRex.Binder.Verified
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


        public List<Field> SearchElements { get; set; }
        public List<Field> Header
        {
            get
            {
                // Each call builds a new list, so adding to or removing from the result leaves
                // SearchElements unchanged. A null SearchElements makes Where throw
                // ArgumentNullException; Footer and Fields behave the same way.
                return SearchElements.Where(field => field.FullName.StartsWith("SearchElements.Header")).ToList();
            }
        }

        public List<Field> Footer
        {
            get
            {
                return SearchElements.Where(field => field.FullName.StartsWith("SearchElements.Footer")).ToList();
            }
        }

        public List<Field> Fields
        {
            get
            {
                return SearchElements.Where(field => field.FullName.StartsWith("SearchElements.Fields")).ToList();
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
            // Here text is stored as given, null included, and Index stays 0.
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
            // A missing Index or Rotation attribute throws NullReferenceException, and a
            // non-integer value throws FormatException. FullText is not read here and stays null.
            Index = int.Parse(element.Attributes["Index"].Value);
            Rotation = int.Parse(element.Attributes["Rotation"].Value);
            Status = element.Attributes["Status"]?.Value ?? string.Empty;
            var nodes = element.SelectSingleNode("fields");
            // The foreach casts every child to XmlElement, so a comment or text node under fields
            // throws InvalidCastException. A missing fields child leaves nodes null and throws.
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
