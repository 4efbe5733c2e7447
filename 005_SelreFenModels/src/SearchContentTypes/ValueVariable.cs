/*
 * Content type "ValueVariable"; Verify returns true for whatever string is supplied.
 */
using System;

namespace SelreFen.Models.SearchContentTypes
{
    [Serializable]
    public class ValueVariable : IContentType
    {
        public string Type
        {
            get { return "ValueVariable"; }
        }

        public bool Verify(string value)
        {
            return true;
        }
    }
}
