/*
 * Holds the fields found on one page together with its text, rotation, index, status and type. It
 * converts the page to and from a "page" XML element with a "fields" child. All fields live in one
 * ConcurrentBag; Header, Footer and Fields are views chosen by the prefix of each field's
 * FullName. Export writes only fields marked Exportable, so a page that is exported and loaded
 * again can hold fewer fields than before.
 */
using System;
using System.Collections.Concurrent;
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

        /// <summary>
        /// Returns a new bag on every read: adding to it does not change SearchElements, though the
        /// Field objects are shared. A field named "SearchElements.Header.Date" lands here.
        /// </summary>
        public ConcurrentBag<Field> Header
        {
            get
            {
                return new ConcurrentBag<Field>(SearchElements.Where(field => field.FullName.StartsWith("SearchElements.Header")));
            }
        }

        public ConcurrentBag<Field> Footer
        {
            get
            {
                return new ConcurrentBag<Field>(SearchElements.Where(field => field.FullName.StartsWith("SearchElements.Footer")));
            }
        }

        public ConcurrentBag<Field> Fields
        {
            get
            {
                return new ConcurrentBag<Field>(SearchElements.Where(field => field.FullName.StartsWith("SearchElements.Fields")));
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

        /// <summary>
        /// Index stays 0 here, as it does in the parameterless constructor.
        /// </summary>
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

            // Type and Status may be missing and then become empty; Index, Rotation and the fields
            // child are required.
            Type = element.Attributes["Type"]?.Value ?? string.Empty;
            Index = int.Parse(element.Attributes["Index"].Value);
            Rotation = int.Parse(element.Attributes["Rotation"].Value);
            Status = element.Attributes["Status"]?.Value ?? string.Empty;
            var nodes = element.SelectSingleNode("fields").ChildNodes;
            if (nodes.Count != 0)
            {
                // Cast<XmlElement> throws if fields holds a non-element child such as a comment.
                var workNodes = new ConcurrentBag<XmlElement>(nodes.Cast<XmlElement>());
                // Up to four fields are parsed at once. ConcurrentBag accepts the parallel adds,
                // but the field order from the file is not kept.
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

            foreach (var field in SearchElements)
                if (field.Exportable)
                    items.AppendChild(field.Export(context));

            page.AppendChild(items);

            return page;
        }

        public Page Clone()
        {
            // The copy gets a new bag filled with each field's Clone(), so adding or removing
            // fields on one page leaves the other page alone.
            return new Page(FullText, Rotation, Index, Status, Type, new ConcurrentBag<Field>(SearchElements.Select(f => f.Clone())));
        }
    }
}
