using System.Collections.Generic;
using EvvaVio.Models;
using SelreFen.Models;
using BrireRex.Binder.OCR;

namespace EvvaVio.Controllers.LegworkMethods
{
    class BarcodeSearch
    {
        public static List<Hypothesis> Search(List<Barcode> page, SearchOptions options)
        {
            var result = new List<Hypothesis>();

            if (page != null)
            {
                // Every barcode on the page becomes a candidate, whatever the search options; a
                // confidence of 0.87 gives quality 87.
                foreach (Barcode ele in page)
                    result.Add(new Hypothesis(ele.Value, ele.Location, (int)(ele.Confidence * 100)));
            }
            
            return result;
        }
    }
}
