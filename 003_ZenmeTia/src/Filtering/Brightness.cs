/*
 * Shifts every pixel's brightness in place by Intensity through AForge's BrightnessCorrection:
 * positive lightens, negative darkens and zero leaves the image as it is.
 */
using AForge.Imaging.Filters;
using System.Drawing;

namespace ZenmeTia.Filtering
{
    class Brightness : IFilter
    {
        public override Bitmap Apply(Bitmap bitmap)
        {
            var brightness = new BrightnessCorrection(this.Intensity);
            brightness.ApplyInPlace(bitmap);

            return bitmap;
        }
    }
}
