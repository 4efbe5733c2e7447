/*
 * Content type "RegexCustom"; its Verify returns true for any input text.
 */
using System;

namespace SelreFen.Models.SearchContentTypes
{
    [Serializable]
    public class RegexCustom : IContentType
    {
        public string Type
        {
            get { return "RegexCustom"; }
        }

        public bool Verify(string value)
        {
            return true;
        }
    }
}
