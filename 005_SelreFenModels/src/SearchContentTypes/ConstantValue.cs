/*
 * Content type "ConstantValue"; Verify returns true whatever string it receives.
 */
using System;

namespace SelreFen.Models.SearchContentTypes
{
    [Serializable]
    public class ConstantValue : IContentType
    {
        public string Type
        {
            get { return "ConstantValue"; }
        }

        public bool Verify(string value)
        {
            return true;
        }
    }
}
