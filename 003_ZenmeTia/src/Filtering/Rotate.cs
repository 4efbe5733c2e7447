/*
 * Turns the bitmap in place by a quarter-turn step chosen by Intensity.
 */
using System.Drawing;

namespace ZenmeTia.Filtering
{
    class Rotate : IFilter
    {
        public override Bitmap Apply(Bitmap bitmap)
        {

            // 90, 180 and 270 rotate clockwise by that amount, 360 leaves the bitmap as it is, and
            // any other value, zero included, turns it 90 degrees.
            switch (Intensity)
            {

                case 90: bitmap.RotateFlip(RotateFlipType.Rotate90FlipNone);                    
                    break;
                case 180: bitmap.RotateFlip(RotateFlipType.Rotate180FlipNone);
                    break;
                case 270: bitmap.RotateFlip(RotateFlipType.Rotate270FlipNone);
                    break;
                case 360: bitmap.RotateFlip(RotateFlipType.RotateNoneFlipNone);
                    break;
                default: bitmap.RotateFlip(RotateFlipType.Rotate90FlipNone);
                    break;
            }

            return bitmap;


        }
    }
}
