using AForge.Imaging.Filters;
using System.Drawing;

namespace ZenmeTia.Filtering
{
    /// <summary>
    /// Adjusts saturation in place by Intensity minus one: Intensity 1 gives zero adjustment and no
    /// change, lower values mute colour and higher ones strengthen it.
    /// </summary>
    class Saturation : IFilter
    {
        public override Bitmap Apply(Bitmap bitmap)
        {
            var filtroSaturation = new SaturationCorrection(Intensity-1);
            filtroSaturation.ApplyInPlace(bitmap);

            return bitmap;

        }
    }
}
