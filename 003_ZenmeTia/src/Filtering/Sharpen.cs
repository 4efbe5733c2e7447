/*
 * Sharpens in place with AForge's fixed sharpen kernel; no setting changes it.
 */
using AForge.Imaging.Filters;
using System.Drawing;

namespace ZenmeTia.Filtering
{
    class Sharpen : IFilter
    {
        public override Bitmap Apply(Bitmap bitmap)
        {
            var sharpen = new AForge.Imaging.Filters.Sharpen();
            sharpen.ApplyInPlace(bitmap);
            return bitmap;
        }
    }
}
