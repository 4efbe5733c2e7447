/*
 * Content type "Phone"; Verify returns true for every value it is passed.
 */
using System;

namespace SelreFen.Models.SearchContentTypes
{
    [Serializable]
    public class PhoneType : IContentType
    {
        public string Type
        {
            get { return "Phone"; }
        }

        public bool Verify(string value)
        {
            return true;
        }
    }
}
