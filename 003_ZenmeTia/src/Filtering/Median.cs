/*
 * Removes speckle noise in place with AForge's median filter, which replaces each pixel with the
 * median of its neighbourhood.
 */
using AForge.Imaging.Filters;
using System.Drawing;

namespace ZenmeTia.Filtering
{
    class Median : IFilter
    {
        public override Bitmap Apply(Bitmap bitmap)
        {
            var filter = new AForge.Imaging.Filters.Median();
            filter.ApplyInPlace(bitmap);
            return bitmap;
        }
    }
}
