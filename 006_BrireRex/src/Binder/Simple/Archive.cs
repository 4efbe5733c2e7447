/*
 * Groups the simple documents of one owner under an id; the document list starts empty.
 */
using System.Collections.Generic;

namespace BrireRex.Binder.Simple
{
    public class Archive
    {
        public Archive(string owner, string id)
        {
            Owner = owner;
            Id = id;
            Documents = new List<Document>();
        }

        public string Owner { get; set; }
        public string Id { get; set; }
        public List<Document> Documents { get; set; }

    }
}
