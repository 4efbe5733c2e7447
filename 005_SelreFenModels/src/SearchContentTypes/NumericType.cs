/*
 * Content type "Numeric"; Verify returns true regardless of the value given.
 */
using System;

namespace SelreFen.Models.SearchContentTypes
{
    [Serializable]
    public class NumericType : IContentType
    {
        public string Type
        {
            get { return "Numeric"; }
        }

        public bool Verify(string value)
        {
            return true;
        }
    }
}
