/*
 * Returns the bitmap unchanged; no setting has any effect.
 */
using System.Drawing;

namespace ZenmeTia.Filtering
{
    class SuperResolution : IFilter
    {
        public override Bitmap Apply(Bitmap bitmap)
        {
            return bitmap;
        }
    }
}
