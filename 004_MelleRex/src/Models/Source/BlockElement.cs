/*
 * Same shape as ActionsElement but for Block elements: a Name plus the direct Action children,
 * parsed in document order and written back under the tag held in mainTag.
 */
using System.Collections.Generic;
using System.Xml;

namespace MelleRex.Models.Source
{
    public class BlockElement
    {
        public string Name { get; set; }
        public List<Action> Actions { get; set; }
        private string mainTag = "Block";

        public BlockElement(XmlElement node)
        {
            this.Name = node.GetAttribute("Name");
            this.Actions = new List<Action>();

            // Only direct Action children are read here; deeper ones are parsed recursively by
            // each Action itself.
            foreach (XmlElement innerAction in node.SelectNodes("Action"))
            {
                this.Actions.Add(new Action(innerAction));
            }
        }
        public XmlElement AppendTo(XmlDocument doc)
        {
            XmlElement root = doc.CreateElement(mainTag);
            root.SetAttribute("Name", Name);

            Actions.ForEach(action =>
            {
                root.AppendChild(action.AppendTo(doc));
            });

            return root;
        }
    }
}
