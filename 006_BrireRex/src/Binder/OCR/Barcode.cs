/*
 * Holds one barcode read from a page: its value, type, confidence and location. It converts to and
 * from a "barcode" XML element whose text is the value and whose attributes hold the rest.
 */
using System;
using System.Xml;

namespace BrireRex.Binder.OCR
{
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
            // Confidence is written with the current culture's number format and parsed the same
            // way in the XML constructor. A file must therefore be read under a culture with the
            // same decimal separator it was written with.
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
}
