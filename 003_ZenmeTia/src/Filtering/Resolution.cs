/*
 * Resamples the bitmap to Intensity dpi, or 300 when Intensity is zero, scaling both sides by the
 * target over the current vertical dpi.
 */
using System.Drawing;

namespace ZenmeTia.Filtering
{
    class Resolution : IFilter
    {
        public override Bitmap Apply(Bitmap bitmap)
        {
            if (Intensity == 0)
                Intensity = 300;

            // Going from 600 dpi to 300, 100/600*300 gives 50, so a 2000x3000 page becomes
            // 1000x1500.
            double porcentage = (100 / bitmap.VerticalResolution) * Intensity;

            bitmap = new Bitmap(bitmap, new Size((int)(bitmap.Width * (porcentage / 100)), (int)(bitmap.Height * (porcentage / 100))));
            bitmap.SetResolution(Intensity, Intensity);
            return bitmap;
        }
    }
}
