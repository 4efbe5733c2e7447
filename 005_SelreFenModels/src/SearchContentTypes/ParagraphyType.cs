/*
 * Content type "Paragraphy"; its Verify accepts any string by always returning true.
 */
using System;

namespace SelreFen.Models.SearchContentTypes
{
    [Serializable]
    public class ParagraphyType : IContentType
    {
        public string Type
        {
            get { return "Paragraphy"; }
        }

        public bool Verify(string value)
        {
            return true;
        }
    }
}
