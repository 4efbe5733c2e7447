/*
 * Warms or cools the page through AForge's LevelsLinear: each channel's measured range is
 * stretched to the full scale, with the red and blue input ranges shifted in opposite directions
 * by Intensity.
 */
using AForge;
using AForge.Imaging;
using AForge.Imaging.Filters;
using System.Drawing;

namespace ZenmeTia.Filtering
{
    /// <summary>
    /// Holds a channel's input range; its defaults are replaced by measured values before use.
    /// </summary>
    class ColorIntensity
    {
        public int max = 255;
        public int min = 0;
    }
    class Warmth : IFilter
    {
        public override Bitmap Apply(Bitmap bitmap)
        {
            ImageStatistics imageStatistics = new ImageStatistics(bitmap);
            ColorIntensity red, blue, green;

            red = new ColorIntensity();
            blue = new ColorIntensity();
            green = new ColorIntensity();

            red.min = imageStatistics.Red.Min;
            red.max = imageStatistics.Red.Max;

            blue.min = imageStatistics.Blue.Min;
            blue.max = imageStatistics.Blue.Max;

            green.min = imageStatistics.Green.Min;
            green.max = imageStatistics.Green.Max;


            // A negative Intensity raises red's input range and lowers blue's, so after stretching
            // red darkens and blue brightens, which cools the image.
            if (this.Intensity < 0)
            {
                blue.min += this.Intensity;
                blue.max += this.Intensity;

                if (blue.min < 0)
                    blue.min = 0;

                if (blue.max > 255)
                    blue.max = 255;

                red.min -= this.Intensity;
                red.max -= this.Intensity;

                if (red.min < 0)
                    red.min = 0;

                if (red.max < 0)
                    red.max = 0;
            }
            else if (this.Intensity > 0)
            {
                // Take red and blue both 10 to 200 with Intensity 20: red becomes 0 to 180 and
                // blue 30 to 220, so red 180 maps to 255 and blue 30 maps to 0, which warms the
                // image.
                red.min -= this.Intensity;
                red.max -= this.Intensity;

                if (red.min < 0)
                    red.min = 0;

                if (red.max > 255)
                    red.max = 255;

                blue.min += this.Intensity;
                blue.max += this.Intensity;

                if (blue.min < 0)
                    blue.min = 0;

                if (blue.max < 0)
                    blue.max = 0;
            }

            LevelsLinear contraste = new LevelsLinear();
            contraste.InBlue = new IntRange(blue.min, blue.max);
            contraste.InGreen = new IntRange(green.min, green.max);
            contraste.InRed = new IntRange(red.min, red.max);
            contraste.ApplyInPlace(bitmap);

            return bitmap;
        }
    }
}
