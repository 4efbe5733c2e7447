/*
 * Rotates by Intensity degrees into a new bitmap with AForge's bicubic rotation, after turning any
 * non-8bpp input into BT709 grayscale.
 */
using AForge.Imaging.Filters;
using System.Drawing;

namespace ZenmeTia.Filtering
{
    class RotateBicubic : IFilter
    {
        public override Bitmap Apply(Bitmap bitmap)
        {
            if (bitmap.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed)
            {
                bitmap = AForge.Imaging.Filters.Grayscale.CommonAlgorithms.BT709.Apply(bitmap);
            }
            var filter = new AForge.Imaging.Filters.RotateBicubic((double)Intensity);
            bitmap = filter.Apply(bitmap);
            return bitmap;
        }
    }
}
