/*
 * Builds the sync Configurations from the node's Configuration child elements, keeping their
 * document order. An empty list results when there are none, and a null node throws.
 */
using System.Collections.Generic;
using System.Xml;
using MelleRex.Models.Workflow.Components;

namespace MelleRex.Models.Workflow.Sync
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
