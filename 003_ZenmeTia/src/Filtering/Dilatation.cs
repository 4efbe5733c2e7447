/*
 * Grows the bright areas of the page with AForge's dilatation, which gives each pixel the largest
 * value found around it.
 */
using AForge.Imaging.Filters;
using System.Drawing;
using System.Drawing.Imaging;

namespace ZenmeTia.Filtering
{
    class Dilatation : IFilter
    {
        public override Bitmap Apply(Bitmap bitmap)
        {
            // Colour input is first swapped for a grayscale copy.
            if (bitmap.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed)
            {
                bitmap = AForge.Imaging.Filters.Grayscale.CommonAlgorithms.BT709.Apply(bitmap);
            }

            var dilatation = new AForge.Imaging.Filters.Dilatation();
            dilatation.ApplyInPlace(bitmap);

            return bitmap;
        }
    }
}
