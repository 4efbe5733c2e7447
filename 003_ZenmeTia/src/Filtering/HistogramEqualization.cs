/*
 * Spreads pixel values over the full range in place with AForge's histogram equalization, which
 * raises contrast on flat pages.
 */
using AForge.Imaging.Filters;
using System.Drawing;

namespace ZenmeTia.Filtering
{
    class HistogramEqualization : IFilter
    {
        public override Bitmap Apply(Bitmap bitmap)
        {
            var histogramEqualization = new AForge.Imaging.Filters.HistogramEqualization();
            histogramEqualization.ApplyInPlace(bitmap);
            return bitmap;
        }
    }
}
