/*
 * Content type "CharacterStringWithNumber"; its Verify accepts any value by returning true
 * unconditionally.
 */
using System;

namespace SelreFen.Models.SearchContentTypes
{
    [Serializable]
    public class CharacterStringWithNumberType : IContentType
    {

        public string Type {
            get { return "CharacterStringWithNumber"; }
        }

        public bool Verify(string value)
        {
            return true;
        }
    }
}
