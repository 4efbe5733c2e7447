/*
 * Content type "Barcode"; its Verify returns true for any string passed in.
 */
using System;

namespace SelreFen.Models.SearchContentTypes
{
    [Serializable]
    public class BarcodeType : IContentType
    {
        public string Type
        {
            get { return "Barcode"; }
        }

        public bool Verify(string value)
        {
            return true;
        }
    }
}
