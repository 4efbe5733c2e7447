/*
 * Content type "Currency"; Verify accepts every string by returning true unconditionally.
 */
using System;

namespace SelreFen.Models.SearchContentTypes
{
    [Serializable]
    public class CurrencyType : IContentType
    {
        public string Type
        {
            get { return "Currency"; }
        }

        public bool Verify(string value)
        {
            return true;
        }
    }
}
