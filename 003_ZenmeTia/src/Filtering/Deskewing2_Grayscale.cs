/*
 * Straightens a scanned page: anything not 8-bit indexed is converted to grayscale with BT709
 * weights, AForge's DocumentSkewChecker measures the skew, and the page is rotated by the opposite
 * angle with bilinear interpolation, with uncovered corners filled white.
 */
using System.Drawing;
using System.Drawing.Imaging;

using BrireRex;
using BrireRex.Basic;
using BrireRex.Binder;
using BrireRex.Binder.OCR;

using AForge.Imaging;
using AForge.Imaging.Filters;


namespace ZenmeTia.Filtering
{
    class Deskewing2_Grayscale : IFilter
    {
        public override Bitmap Apply(Bitmap bitmap)
        {
            if (bitmap.PixelFormat != PixelFormat.Format8bppIndexed)
            {
                bitmap = AForge.Imaging.Filters.Grayscale.CommonAlgorithms.BT709.Apply(bitmap);
            }

            AForge.Imaging.DocumentSkewChecker c = new AForge.Imaging.DocumentSkewChecker();
            double rotationAngle = c.GetSkewAngle(bitmap);

            // A measured skew of 2 degrees gives a rotation of -2.
            RotateBilinear filter = new RotateBilinear(-rotationAngle);
            filter.FillColor = Color.White;
            bitmap = filter.Apply(bitmap);

            return bitmap;
        }
    }

}
