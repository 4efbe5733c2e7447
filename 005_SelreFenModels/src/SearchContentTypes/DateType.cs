/*
 * Content type "Date"; its Verify returns true for any input string.
 */
using System;

namespace SelreFen.Models.SearchContentTypes
{
    [Serializable]
    public class DateType : IContentType
    {
        public string Type
        {
            get { return "Date"; }
        }

        public bool Verify(string value)
        {
            return true;
        }
    }
}
