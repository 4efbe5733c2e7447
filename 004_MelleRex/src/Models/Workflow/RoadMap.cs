/*
 * Loads a workflow settings XML file through the BrireRex.Util.Xml base and splits its
 * workflow-settings element into input, output and sync settings. All of the loading happens in
 * the constructor, and if a section element is missing, the matching Settings constructor receives
 * null and throws.
 */
using System.Xml;

namespace MelleRex.Models.Workflow
{
    public class RoadMap : BrireRex.Util.Xml
    {
        public Input.Settings InputSettings;
        public Output.Settings OutputSettings;
        public Sync.Settings SyncSettings;
        public string Path { get; }
        /// <summary>
        /// Not set by the constructor, so it stays null until a caller assigns it.
        /// </summary>
        public string DictionaryName { get; set; }

        private string mainTag = "workflow-settings";
        public RoadMap(string path)
        {
            this.Path = path;
            Load(path, mainTag, false, false);
            XmlNode node = SelectSingleNode(mainTag);
            this.InputSettings = new Input.Settings(node.SelectSingleNode("InputSettings"));
            this.OutputSettings = new Output.Settings(node.SelectSingleNode("OutputSettings"));
            this.SyncSettings = new Sync.Settings(node.SelectSingleNode("SyncSettings"));
        }
    }
}
