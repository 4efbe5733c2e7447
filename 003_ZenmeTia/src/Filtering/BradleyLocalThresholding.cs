/*
 * Binarizes the page with AForge's Bradley local thresholding, which compares each pixel with its
 * neighbourhood mean; the result is 8bpp grayscale.
 */
using AForge.Imaging.Filters;
using System.Drawing;

namespace ZenmeTia.Filtering
{
    class BradleyLocalThresholding : IFilter
    {
        public override Bitmap Apply(Bitmap bitmap)
        {
            // Other formats get a BT709 grayscale copy first, so only 8bpp input is changed in
            // place.
            if (bitmap.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed)
            {
                bitmap = AForge.Imaging.Filters.Grayscale.CommonAlgorithms.BT709.Apply(bitmap);
            }
               
             var BradleyLocalThresholding = new AForge.Imaging.Filters.BradleyLocalThresholding();
            BradleyLocalThresholding.ApplyInPlace(bitmap);
            return bitmap;
        }
    }
}
