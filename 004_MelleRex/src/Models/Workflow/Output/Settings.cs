/*
 * Builds the output Configurations from the Configuration child elements of the node, in document
 * order. It yields an empty list when there are none and throws when the node is null.
 */
using System.Collections.Generic;
using System.Xml;
using MelleRex.Models.Workflow.Components;

namespace MelleRex.Models.Workflow.Output
{
    public class Settings
    {
        public List<Configuration> Configurations;

        public Settings(XmlNode node)
        {
            Configurations = new List<Configuration>();

            foreach (XmlNode item in node.SelectNodes("Configuration"))
            {
                Configurations.Add(new Configuration(item));
            }
        }
    }
}
