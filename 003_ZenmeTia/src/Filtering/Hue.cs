/*
 * Sets the hue of every pixel in place to Intensity through AForge's HueModifier, leaving
 * saturation and luminance as they are.
 */
using AForge.Imaging.Filters;
using System.Drawing;

namespace ZenmeTia.Filtering
{
    class Hue : IFilter
    {
        public override Bitmap Apply(Bitmap bitmap)
        {
            var hueModifier = new AForge.Imaging.Filters.HueModifier(Intensity);
            hueModifier.ApplyInPlace(bitmap);

            return bitmap;
        }
    }
}
