/*
 * Holds a verified field value with its names, type, quality, position and flags. It converts to
 * and from a "field" XML element whose text is the value. Export writes every attribute the XML
 * constructor reads, and booleans round-trip as "True" or "False" through bool.Parse.
 */
using System;
using System.Xml;

namespace BrireRex.Binder.Verified
{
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
        /// Throws when Position is null, whereas Export uses Position?.ToString().
        /// </summary>
        public string Location => Position.ToString();
        public bool Exportable { get; set; }
        public bool Verifiable { get; set; }
        public bool isFound { get; set; }

     
        /// <summary>
        /// Always "STR", whatever Type holds.
        /// </summary>
        public string TypeConst
        {
            get
            {
                return "STR";
            }
        }

        /// <summary>
        /// Only the name, full name, type and the two flags are required. The value defaults to
        /// empty, quality to 0, isFound to false and position to null.
        /// </summary>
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
            // Quality, Exportable and isFound must be present: int.Parse and bool.Parse throw on
            // an empty attribute.
            this.Quality = int.Parse(element.GetAttribute("Quality"));
            this.Position = new BrireRex.Basic.Location(element.GetAttribute("Location"));
            this.Value = element.InnerText;
            this.Exportable = bool.Parse(element.GetAttribute("Exportable"));

            // An absent Verifiable attribute reads as False; any other value must parse as a bool.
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
            element.SetAttribute("Location", Position?.ToString());
            element.InnerText = Value;
            element.SetAttribute("Exportable", Exportable.ToString());
            element.SetAttribute("Verifiable", Verifiable.ToString());
            element.SetAttribute("isFound", isFound.ToString());
            return element;
        }

        /// <summary>
        /// MemberwiseClone copies shallowly: the clone shares the same Location object as Position,
        /// but changing a string or number on the clone leaves the original alone.
        /// </summary>
        public Field Clone()
        {
            return (Field)this.MemberwiseClone();
        }
    }
}
