/*
 * Turns every barcode read on a page into a candidate, scaling its confidence to a quality score:
 * 0.875 becomes 87 after truncation. A null barcode list gives no candidates.
 */
using System.Collections.Generic;
using EvvaVio.Models;
using SelreFen.Models;
using BrireRex.Binder.OCR;

namespace EvvaVio.Controllers.LegworkMethods
{
    class BarcodeSearch
    {
        public static List<Hypothesis> Search(List<Barcode> barcodes, SearchOptions options)
        {
            var result = new List<Hypothesis>();

            if (barcodes != null)
            {
                foreach (Barcode barcode in barcodes)
                    result.Add(new Hypothesis(barcode.Value, barcode.Location, (int)(barcode.Confidence * 100)));
            }
            
            return result;
        }
    }
}
