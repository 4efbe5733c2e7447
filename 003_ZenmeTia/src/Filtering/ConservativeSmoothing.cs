/*
 * Removes isolated noise in place with AForge's conservative smoothing, which clamps each pixel to
 * the range of its neighbours.
 */
using AForge.Imaging.Filters;
using System.Drawing;

namespace ZenmeTia.Filtering
{
    class ConservativeSmoothing : IFilter
    {
        public override Bitmap Apply(Bitmap bitmap)
        {
            var conservativeSmoothing = new AForge.Imaging.Filters.ConservativeSmoothing();
            conservativeSmoothing.ApplyInPlace(bitmap);
            return bitmap;
        }
    }
}
