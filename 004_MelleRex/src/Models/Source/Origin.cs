/*
 * Loads a workflow source configuration from an XML file through the Xml base class and lifts its
 * parts into typed values. These are the root's Title, Domain, Root and OutputFolder attributes,
 * the Actions and Block children as ActionsElement and BlockElement, and each
 * SearchElements/SearchElement node as a Search.Element. Absent attributes stay null, and any
 * failure while loading or parsing reaches the caller unchanged, because the catch rethrows with
 * throw;.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using BrireRex.Util;

namespace MelleRex.Models.Source
{
    public class Origin: Xml
    {
        private string path, mainTag = "Workflow";
        public string Title { get; set; }
        public string Domain { get; set; }
        public string Root { get; set; }
        public string OutputFolder { get; set; }
        public List<Search.Element> SearchElements { get; set; }
        public List<ActionsElement> ActionsElements { get; set; }
        public List<BlockElement> BlockElements { get; set; }

        /// <param name="xmlPath">(string xmlPath) Caminho do arquivos XML</param>
        public Origin(string xmlPath)
        {
            try
            {
                path = xmlPath;

                Load(path, mainTag, false, false);

                XmlNode workFlow = this.SelectSingleNode(mainTag);

                Title = workFlow.Attributes["Title"]?.Value;
                Domain = workFlow.Attributes["Domain"]?.Value;
                Root = workFlow.Attributes["Root"]?.Value;
                OutputFolder = workFlow.Attributes["OutputFolder"]?.Value;

                ActionsElements = new List<ActionsElement>();
                foreach (XmlElement innerAction in workFlow.SelectNodes("Actions"))
                {
                    this.ActionsElements.Add(new ActionsElement(innerAction));
                }

                BlockElements = new List<BlockElement>();
                foreach (XmlElement innerAction in workFlow.SelectNodes("Block"))
                {
                    this.BlockElements.Add(new BlockElement(innerAction));
                }

                SearchElements = new List<Search.Element>();
                // SearchElement nodes are read only from under a SearchElements wrapper, and each
                // becomes a Search.Element with its ';'-separated RemoveChars and Replaces lists.
                foreach (XmlElement innerAction in workFlow.SelectNodes("SearchElements/SearchElement"))
                {
                    this.SearchElements.Add(new Search.Element(innerAction));
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
