/*
 * Holds one extracted page field (name, type, text value, quality score, position and flags) and
 * converts it to and from a field XML element. The element constructor reads the same attribute
 * set that Export writes, and the value is kept as the element's inner text, so an exported field
 * can be read back. Clone builds a new Field from the current property values.
 */
using System;
using System.Xml;
using BrireRex.Basic;

namespace BrireRex.Binder.Output {
    public class Field : IDisposable {
		public void Dispose() {
			GC.SuppressFinalize(this);
		}
		public string Name { get; set; }
		public string FullName { get; set; }
        public string Type { get; set; }
		public string Value { get; set; }
        public int Quality { get; set; }
        public Location Position { get; set; }
        /// <summary>
        /// Gives an empty string when no Position is set, and otherwise the string form of the
        /// position.
        /// </summary>
        public string Location { get { return Position == null ? string.Empty : Position.ToString(); } }
        public bool Exportable { get; set; }
        public bool Verifiable { get; set; }
        public bool isFound { get; set; }
        /// <summary>
        /// Every Type maps to "STR", because the switch has only a default branch.
        /// </summary>
        public string TypeConst {
            get {
                switch (this.Type) {
                    default: return "STR";
                }
            }
        }
        public Field(string Name, string FullName, string Type, bool export, bool verify, bool isFound = false, string Value = "", int Quality = 0, Location Location = null) {
            this.Name = Name;
            this.FullName = FullName;
            this.Type = Type;
            this.Value = Value;
            this.Quality = Quality;
            this.Position = Location;
            this.isFound = isFound;
            this.Exportable= export;
            this.Verifiable= verify;
        }
        public Field(XmlElement element) {
            this.Name = element.GetAttribute("Name");
            this.FullName = element.GetAttribute("FullName");
            this.Type = element.GetAttribute("Type");
            // Quality, Exportable and isFound must be present and parseable. GetAttribute returns
            // an empty string for a missing attribute, and int.Parse or bool.Parse throws on it.
            this.Quality = int.Parse(element.GetAttribute("Quality"));
            this.Position = new Location(element.GetAttribute("Location"));
            this.Value = element.InnerText;
            this.Exportable = bool.Parse(element.GetAttribute("Exportable"));
            // A missing Verifiable attribute is read as False instead of throwing.
            this.Verifiable = bool.Parse(element.GetAttribute("Verifiable") != string.Empty ? element.GetAttribute("Verifiable") : "False");
            this.isFound = bool.Parse(element.GetAttribute("isFound"));
        }
        public XmlElement Export(XmlDocument context) {
            XmlElement element = context.CreateElement("field");
            {
                element.SetAttribute("Name", this.Name);
                element.SetAttribute("FullName", this.FullName);
                element.SetAttribute("Type", this.Type);
                element.SetAttribute("Quality", this.Quality.ToString());
                element.SetAttribute("Location", this.Position?.ToString());
                element.InnerText = this.Value;
                element.SetAttribute("Exportable", Exportable.ToString());
                element.SetAttribute("Verifiable", Verifiable.ToString());
                element.SetAttribute("isFound", isFound.ToString());
            }
            return element;
        }
        public Field Clone() {
            return new Field(this.Name, this.FullName, this.Type, this.Exportable, this.Verifiable, this.isFound, this.Value, this.Quality, this.Position);
        }
    }
}
