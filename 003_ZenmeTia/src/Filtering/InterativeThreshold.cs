/*
 * Binarizes at level Intensity: the bitmap goes to 8bpp, pixels at or above Intensity become white
 * and the rest black, and the result stays 8bpp.
 */
using AForge.Imaging.Filters;
using System.Drawing;

namespace ZenmeTia.Filtering
{
    class InterativeThreshold : IFilter
    {
        public override Bitmap Apply(Bitmap bitmap)
        {
            var pixelFormat = bitmap.PixelFormat;
            bitmap = SetPixelFormat(bitmap, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);

            var threshold = new AForge.Imaging.Filters.Threshold(Intensity);
            return threshold.Apply(bitmap);

        }
    }
}
