/*
 * Sharpens in place with AForge's Gaussian sharpen at sigma 4 and an 11-pixel kernel; the settings
 * do not change it.
 */
using AForge.Imaging.Filters;
using System.Drawing;

namespace ZenmeTia.Filtering
{
    class GaussianSharpen : IFilter
    {
        public override Bitmap Apply(Bitmap bitmap)
        {
            var gaussianSharpen = new AForge.Imaging.Filters.GaussianSharpen(4, 11);
            gaussianSharpen.ApplyInPlace(bitmap);
            return bitmap;
        }
    }
}
