/*
 * Reads a named group of actions from the direct Action children of an XML element. It writes the
 * group back as an Actions element with the same Name, serializing each action in list order
 * through Action.AppendTo.
 */
using System.Collections.Generic;
using System.Xml;

namespace MelleRex.Models.Source
{
    public class ActionsElement
    {
        public string Name { get; set; }
        public List<Action> Actions { get; }
        public ActionsElement(XmlElement node)
        {
            this.Name = node.GetAttribute("Name");
            this.Actions = new List<Action>();

            foreach (XmlElement innerAction in node.SelectNodes("Action"))
            {
                this.Actions.Add(new Action(innerAction));
            }
        }
        public XmlElement AppendTo(XmlDocument doc)
        {
            XmlElement root = doc.CreateElement("Actions");
            root.SetAttribute("Name", Name);

            Actions.ForEach(action =>
            {
                root.AppendChild(action.AppendTo(doc));
            });

            return root;
        }
    }
}
