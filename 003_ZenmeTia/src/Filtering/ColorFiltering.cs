/*
 * Keeps pixels whose channels all lie between 0 and the Red, Green and Blue settings, paints every
 * other pixel white, and returns the result as a new bitmap.
 */
using AForge;
using AForge.Imaging.Filters;
using System.Drawing;

namespace ZenmeTia.Filtering
{
    class ColorFiltering : IFilter
    {
        public override Bitmap Apply(Bitmap bitmap)
        {
            byte[] fill = { 255, 255, 255 };

            var filter = new AForge.Imaging.Filters.ColorFiltering();

            filter.FillColor = new AForge.Imaging.RGB(fill[0], fill[1], fill[2]);

            filter.Red = new IntRange(0, Red);
            filter.Blue = new IntRange(0, Blue);
            filter.Green = new IntRange(0, Green);

            return filter.Apply(bitmap);
        }
    }
}
