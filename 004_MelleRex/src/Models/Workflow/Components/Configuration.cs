/*
 * Reads one Configuration element's attributes. Source is required, and a missing Source attribute
 * throws NullReferenceException; a missing Type or Blueprint becomes null.
 */
using System;
using System.Xml;

namespace MelleRex.Models.Workflow.Components
{
    public class Configuration
    {
        public string Source;
        public string Type;
        public string Blueprint;

        public Configuration(XmlNode node)
        {
            this.Source = node.Attributes["Source"].Value;
            this.Type = node.Attributes["Type"]?.Value;
            this.Blueprint = node.Attributes["Blueprint"]?.Value;
        }
    }
}
