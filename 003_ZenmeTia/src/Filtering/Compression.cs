/*
 * Shrinks a page in two steps: a JPEG round trip at quality Intensity, then a lower dpi chosen by
 * Intensity band; an Intensity of zero skips both.
 */
using System.Drawing;

namespace ZenmeTia.Filtering
{
    class Compression : IFilter
    {
        public override Bitmap Apply(Bitmap bitmap)
        {
            int resolution = (int)bitmap.VerticalResolution;
            if (Intensity == 0)
                return bitmap;

            var quality = new Quality() { Intensity = Intensity };
            bitmap = quality.Apply(bitmap);

            // The dpi is only ever lowered: Intensity 70 at 600 dpi gives 300, but Intensity 40 at
            // 120 dpi keeps the starting 120.
            if (Intensity >= 66 && bitmap.VerticalResolution >= 300)
                resolution = 300;
            else if (Intensity < 66 && Intensity >= 50 && bitmap.VerticalResolution >= 200)
                resolution = 200;
            else if (Intensity < 50 && Intensity >= 33 && bitmap.VerticalResolution >= 150)
                resolution = 150;
            else if (Intensity < 33 && bitmap.VerticalResolution >= 100)
                resolution = 100;

            var res = new Resolution() { Intensity = resolution };

            return res.Apply(bitmap);
        }
    }
}
