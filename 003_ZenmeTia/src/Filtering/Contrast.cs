/*
 * Changes contrast in place by Intensity through AForge's ContrastCorrection; positive values
 * raise it and negative values lower it.
 */
using AForge.Imaging.Filters;
using System.Drawing;

namespace ZenmeTia.Filtering
{
    class Contrast : IFilter
    {
        public override Bitmap Apply(Bitmap bitmap)
        {
            var contrast = new ContrastCorrection(Intensity);
            contrast.ApplyInPlace(bitmap);
            
            return bitmap;
        }
    }
}
