/*
 * Plain holder for three strings, Id, Reference and Path, which stay null until set; it does no
 * checking and only stores them.
 */
namespace BrireRex.Binder.Indexing
{
    public class Definition
    {
        private string id = null;
        private string reference = null;
        private string path = null;

        public Definition()
        {
        }
        public string Id {
            get {
                return this.id;
            }
            set { this.id = value;  }
        }
        public string Reference
        {
            get
            {
                return reference;
            }
            set { reference = value; }
        }
        public string Path {
            get {
                return this.path;
            }
            set { this.path = value; }
        }
    }
}
