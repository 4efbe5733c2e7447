/*
 * Converts the image to gray, taking the weights from Red, Green and Blue in ten-thousandths, and
 * returns a 24bpp RGB copy.
 */
using AForge.Imaging.Filters;
using System.Drawing;
using System.Drawing.Imaging;

namespace ZenmeTia.Filtering
{
    class Grayscale : IFilter
    {
        public override Bitmap Apply(Bitmap bitmap)
        {
            var greyScale = new AForge.Imaging.Filters.Grayscale(
                (double)this.Red/10000, 
                (double)this.Green/10000, 
                (double)this.Blue /10000);
            // If the first attempt throws, the grayscale is taken from a 24bpp copy of the source
            // instead.
            try
            {

                return SetPixelFormat(greyScale.Apply(bitmap), PixelFormat.Format24bppRgb);
            }
            catch 
            {
                return SetPixelFormat(greyScale.Apply(bitmap.Clone(new Rectangle(0, 0, bitmap.Width, bitmap.Height), PixelFormat.Format24bppRgb)), PixelFormat.Format24bppRgb);

            }
        }
    }
}
