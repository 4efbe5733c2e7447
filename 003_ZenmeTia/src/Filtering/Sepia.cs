/*
 * Returns a new sepia-toned bitmap from AForge's Sepia filter and leaves the input as it was.
 */
using AForge.Imaging.Filters;
using System.Drawing;

namespace ZenmeTia.Filtering
{
    class Sepia : IFilter
    {
        public override Bitmap Apply(Bitmap bitmap)
        {
            var filtroSetia = new AForge.Imaging.Filters.Sepia();
            return filtroSetia.Apply(bitmap);
        }
    }
}
