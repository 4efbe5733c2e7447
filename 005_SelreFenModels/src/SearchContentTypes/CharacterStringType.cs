/*
 * Content type "CharacterString". Its explicit constructor does nothing, and Verify returns true
 * for every input string.
 */
using System;

namespace SelreFen.Models.SearchContentTypes
{
    [Serializable]
    public class CharacterStringType : IContentType
    {
        public CharacterStringType()
        {
        }

        public string Type
        {
            get { return "CharacterString"; }
        }

        public bool Verify(string value)
        {
            return true;
        }
    }
}
