/*
 * A document type with its list of simple fields, which starts empty.
 */
using System.Collections.Generic;

namespace BrireRex.Binder.Simple
{
    public class Document
    {
        public Document(string type)
        {
            Type = type;
            Fields = new List<Field>();
        }

        public string Type { get; set; }
        public List<Field> Fields { get; set; }
  
    }
}
