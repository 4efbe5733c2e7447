using System;
using System.Drawing;
using System.Drawing.Imaging;
using Tesseract;

namespace ZenmeTia.Filtering
{
    class AutoRotate : IFilter
    {
        public override Bitmap Apply(Bitmap original) {

            FixImageOrientation(original);

            return original;
        }

        /// <summary>
        /// Only exact 90, 180 and 270 map to a rotation; anything else means none.
        /// </summary>
        private static RotateFlipType GetRotateFlipType(double angle)
        {
            if (90.0.Equals(angle))
            {
                return RotateFlipType.Rotate90FlipNone;
            }
            else if (180.0.Equals(angle))
            {
                return RotateFlipType.Rotate180FlipNone;
            }
            else if (270.0.Equals(angle))
            {
                return RotateFlipType.Rotate270FlipNone;
            }

            return RotateFlipType.RotateNoneFlipNone;
        }

        /// <summary>
        /// Rotates the given bitmap in place when the OSD guess is non-zero and its confidence
        /// exceeds 1; any failure leaves it as it was.
        /// </summary>
        public static void FixImageOrientation(Bitmap image)
        {
            // Needs a tessdata folder relative to the working directory holding these language
            // files and osd data. osd comes first: orientation is detected with the first language's
            // classifier, and por data without the legacy model (Debian's) gives no orientation.
            using (var tesseractEngine = new TesseractEngine("./tessdata", "osd+por+por2+por3"))
            {
                using (var page = tesseractEngine.Process(image, pageSegMode: PageSegMode.AutoOsd))
                {
                    int orientation = 0;
                    float cNovo = 0;
                    try
                    {
                        page.DetectBestOrientation(out orientation, out cNovo);

                        // Low-confidence guesses are ignored so text pages are not turned on weak
                        // evidence.
                        if (orientation != 0 && cNovo > 1)
                        {
                            // Tesseract gives how far the page is turned clockwise; turning it back
                            // takes the rest of the circle.
                            image.RotateFlip(GetRotateFlipType(360 - orientation));
                        }
                    }
                    catch 
                    {
                        
                    }
                    
                }
            }
        }
    }
}
