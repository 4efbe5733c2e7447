/*
 * Loads and saves a synonym definition: an XML root named document, with description and path
 * attributes and a list of area elements. The loading constructor reads the file through the
 * shared Xml base class, then takes the description, the path and every area from it. Saving
 * builds a new Xml tree from the current fields and writes it to a directory and file name. The
 * one-argument overload splits a full path into those parts, and the no-argument overload uses the
 * stored path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using BrireRex.Util;

namespace BrireRex.Synonym {
    public class Document : Xml , IDisposable {
        private string description;
        public string Description {
            get { return description; }
            set { description = value; }
        }
        private string path;
        public string Path {
            get { return path; }
            set { path = value; }
        }
        private List<Area> areas;
        public List<Area> Areas {
            get { return areas; }
            set { areas = value; }
        }
        public void Dispose() {
            GC.SuppressFinalize(this);
        }
        public Document(string path) {
            this.path = path;
            this.Load(this.path, "document", true, true);
            XmlNode docnode = this.SelectSingleNode("document");
            // A missing description or path attribute makes these lines throw.
            this.description = docnode.Attributes["description"].Value;
            // The stored path is replaced by the path attribute, so Save() later writes to that
            // location rather than to the file just read.
            this.path = docnode.Attributes["path"].Value;
            this.areas = new List<Area>();
            foreach (XmlElement element in GetElementsByTagName("area")) {
                this.areas.Add(new Area(element));
            }
        }
        public Document(string description, string path, List<Area> areas) {
            Description = description;
            Path = path;
            Areas = areas;
        }
        public void Save() {
            if(path != null) {
                this.Save(path);
            }
        }
        public void Save(string path) {
            FileInfo info = new FileInfo(path);
            Save(info.Directory.FullName, info.Name, true);
        }
        /// <summary>
        /// The path attribute written here comes from the path field, not the Path parameter. The
        /// file itself goes to Path joined with FileName by a backslash.
        /// </summary>
        public void Save(string Path, string FileName, bool Encrypt) {
            BrireRex.Util.Xml xml = new BrireRex.Util.Xml();
            {
                xml.AppendChild(xml.CreateXmlDeclaration("1.0", "UTF-8", "yes"));
                XmlElement root = xml.CreateElement("document");
                {
                    root.SetAttribute("description", description);
                    root.SetAttribute("path", path);
                    if(areas.Count() > 0) {
                       areas.ForEach(area => {
                           root.AppendChild(area.Export(xml));
                       });
                    }
                    xml.AppendChild(root);
                }
                xml.Save($"{Path}\\{FileName}", "document", Encrypt, false);
            }
        }
    }
}
