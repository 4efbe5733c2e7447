/*
 * Turns each OCR barcode into a candidate with its location and an integer quality of confidence
 * times 100, truncated (0.987 becomes 98). A null barcode list gives no candidates.
 */
using System.Collections.Generic;
using EvvaVio.Models;
using SelreFen.Models;
using BrireRex.Basic;
using BrireRex.Binder.OCR;
using BrireRex.Binder.Output;

namespace EvvaVio.Controllers.LegworkMethods
{
    internal class BarcodeSearch
    {
        public static List<Hypothesis> Search(List<Barcode> barcodes, SearchOptions options)
        {
            List<Hypothesis> hypothesis = new List<Hypothesis>();
            if (barcodes != null)
            {
                foreach (Barcode barcode in barcodes)
                    hypothesis.Add(new Hypothesis(barcode.Value, barcode.Location, (int)(barcode.Confidence * 100)));
            }

            return hypothesis;
        }
    }
}
