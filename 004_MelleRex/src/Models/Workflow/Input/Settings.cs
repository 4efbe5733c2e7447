/*
 * Gathers a Configuration for each direct Configuration child element of the given node, in
 * document order. With no such children the list is empty, and a null node throws.
 */
using System.Collections.Generic;
using System.Xml;
using MelleRex.Models.Workflow.Components;

namespace MelleRex.Models.Workflow.Input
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
