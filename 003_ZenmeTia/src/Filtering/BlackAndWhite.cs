/*
 * Binarizes the bitmap and returns it in its starting pixel format: weighted grayscale, then 8bpp
 * indexed, then AForge's default threshold, then conversion back.
 */
using AForge.Imaging.Filters;
using System.Drawing;
using System.Drawing.Imaging;

namespace ZenmeTia.Filtering
{
    class BlackAndWhite : IFilter
    {
        public override Bitmap Apply(Bitmap bitmap)
        {
            var pixelFormat = bitmap.PixelFormat;
            // This is the project's Grayscale filter; its weights are ten-thousandths that sum to
            // 10000, so 2125 is 0.2125.
            var grayscale = new Grayscale() {Red = 2125, Green = 7154, Blue = 721};
            bitmap = grayscale.Apply(bitmap);

            bitmap = SetPixelFormat(bitmap, PixelFormat.Format8bppIndexed);

            var threshold = new AForge.Imaging.Filters.Threshold();

            return SetPixelFormat(threshold.Apply(bitmap), pixelFormat);
        }
    }
}
