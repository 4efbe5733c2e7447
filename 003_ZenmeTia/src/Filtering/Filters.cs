/*
 * Holds an ordered list of filters and moves it to and from XML. ToNode writes a Filters element
 * with one Filter child per filter, and the XmlNode constructor rebuilds the list through
 * IFilter.build.
 */
using System.Collections.Generic;
using System.Xml;

namespace ZenmeTia.Filtering
{
    public class Filters
    {
        List<IFilter> filters;
        /// <summary>
        /// The list is created on first read, so it is never null, even after the parameterless
        /// constructor.
        /// </summary>
        public List<IFilter> List
        {
            get
            {
                if (filters == null)
                    filters = new List<IFilter>();

                return filters;
            }
        }

        public XmlElement ToNode(XmlDocument document)
        {
            XmlElement node = document.CreateElement("Filters");
            List.ForEach(
                delegate (IFilter filter) {
                    XmlElement filterNode = document.CreateElement("Filter");
                    // The class name is written so that build can map it back; the attributes
                    // match those AppendTo writes.
                    filterNode.SetAttribute("type", filter.GetType().Name);
                    filterNode.SetAttribute("intensity", filter.Intensity.ToString());
                    filterNode.SetAttribute("red", filter.Red.ToString());
                    filterNode.SetAttribute("green", filter.Green.ToString());
                    filterNode.SetAttribute("blue", filter.Blue.ToString());
                    node.AppendChild(filterNode);
                });
            return node;
        }

        public Filters()
        {
        }

        public Filters(XmlNode node)
        {
            // Every child must carry all five attributes, with integer values; a missing attribute
            // or a non-number throws, and an unknown type loads as AutoRotate.
            foreach (XmlNode filter in node.ChildNodes)
            {
                List.Add(
                        IFilter.build(
                                filter.Attributes["type"].Value,
                                int.Parse(filter.Attributes["intensity"].Value),
                                int.Parse(filter.Attributes["red"].Value),
                                int.Parse(filter.Attributes["green"].Value),
                                int.Parse(filter.Attributes["blue"].Value))
                    );
            }
        }
    }
}
