using AForge.Imaging;
using AForge.Imaging.Filters;
using System.Drawing;
using System.Drawing.Imaging;

namespace ZenmeTia.Filtering
{
    class Deskewing : IFilter
    {
        public override Bitmap Apply(Bitmap bitmap)
        {
            Rectangle rect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            // The skew checker reads 8bpp data, so a colour page is measured on a grayscale copy.
            Bitmap gray = bitmap.PixelFormat == PixelFormat.Format8bppIndexed ? bitmap : AForge.Imaging.Filters.Grayscale.CommonAlgorithms.BT709.Apply(bitmap);
            BitmapData bitmapData = gray.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format8bppIndexed);
            DocumentSkewChecker skewChecker = new DocumentSkewChecker();
            double angle = skewChecker.GetSkewAngle(bitmapData);
            gray.UnlockBits(bitmapData);

            // Rotating by the negative skew angle straightens the text; the exposed corners are
            // filled white, and the page keeps its size, so it is drawn back unscaled.
            RotateBilinear rotateBilinear = new RotateBilinear(-angle);
            rotateBilinear.FillColor = Color.White;
            rotateBilinear.KeepSize = true;

            // Copied to a 24bpp canvas first because rotation is done on that format here.
            Bitmap img = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format24bppRgb);

            using (Graphics g = Graphics.FromImage(img))
            {
                // draw original image to the target image
                g.DrawImage(bitmap, new Rectangle(0, 0, img.Width, img.Height));
            }

            img = rotateBilinear.Apply(img);

            // The straightened image is drawn back over the caller's bitmap, so its size and
            // format are kept; an 8bpp grayscale bitmap takes no drawing, so it gets a grayscale copy
            // at its resolution.
            if (bitmap.PixelFormat == PixelFormat.Format8bppIndexed)
            {
                img = AForge.Imaging.Filters.Grayscale.CommonAlgorithms.BT709.Apply(img);
                if (bitmap.HorizontalResolution > 0)
                    img.SetResolution(bitmap.HorizontalResolution, bitmap.VerticalResolution);
                return img;
            }
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.DrawImage(img, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
            }
            return bitmap;
        }
    }
}
