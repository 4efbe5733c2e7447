/*
 * Holds one indexed document: its id, owner and path, a Recognized flag that starts false, and a
 * list of Field values. Reference starts as "#00000" and Fields starts as an empty list, though
 * both setters accept any value, null included.
 */
using System.Collections.Generic;

namespace BrireRex.Binder.Indexing
{
    public class Document
    {
        private string owner;
        private string id;
        private string path = null;
        private string reference = "#00000";
        private List<Field> fields = new List<Field>();
        private bool recognized = false;
        public Document() {}
        public string Id {
            get {
                return id;
            }
            set {
                id = value;
            }
        }
        public string Owner
        {
            get {
                return owner;
            }
            set {
                owner = value;
            }
        }
        public string Path
        {
            get { return path; }
            set { this.path = value; }
        }
        public string Reference
        {
            get { return reference;}
            set { reference = value; }
        }
        public bool Recognized
        {
            get { return recognized; }
            set { recognized = value; }
        }
        public List<Field> Fields
        {
            get { return this.fields; }
            set { this.fields = value; }
        }
    }
}
