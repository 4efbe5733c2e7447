/*
 * Replaces each channel value v with 255 minus v, in place.
 */
using AForge.Imaging.Filters;
using System.Drawing;

namespace ZenmeTia.Filtering
{
    class InvertColors : IFilter
    {
        public override Bitmap Apply(Bitmap bitmap)
        {
            new Invert().ApplyInPlace(bitmap);
            return bitmap;
        }
    }
}
