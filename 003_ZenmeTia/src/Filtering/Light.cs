/*
 * Brightens by Intensity; a negative Intensity darkens and also raises contrast by the same
 * amount, so -30 darkens by 30 and adds contrast of 30.
 */
using AForge.Imaging.Filters;
using System.Drawing;

namespace ZenmeTia.Filtering
{
    class Light : IFilter
    {
        public override Bitmap Apply(Bitmap bitmap)
        {
            var filterContraste = new ContrastCorrection(Intensity * -1);

            var filterBrilho = new BrightnessCorrection(Intensity);
            filterBrilho.ApplyInPlace(bitmap);
            if(Intensity < 0)
                filterContraste.ApplyInPlace(bitmap);

            return bitmap;
        }
    }
}
