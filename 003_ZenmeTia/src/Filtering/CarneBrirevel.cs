/*
 * Crops a page to its upper-right block after running AutoRotate.FixImageOrientation on it: the
 * right half of the width and the top 22% of the height.
 */
using System.Drawing;
using System.Drawing.Imaging;

using BrireRex;
using BrireRex.Basic;
using BrireRex.Binder;
using BrireRex.Binder.OCR;

using AForge.Imaging;
using AForge.Imaging.Filters;

namespace ZenmeTia.Filtering
{
    class CarneBrirevel : IFilter
    {
        public override Bitmap Apply(Bitmap original)
        {
            double divisor = 0.22;
            double divisorEsquerda = 0.5; //Comeca metade da imagem para a esquerda

            AutoRotate.FixImageOrientation(original);

            // A 1000x2000 page yields X 500, width 500 and height 440.
            Rectangle newImageSize = new Rectangle((int)(original.Width * (divisorEsquerda)), 0, (int)(original.Width * (divisorEsquerda)), (int)(original.Height * divisor));

            return original.Clone(newImageSize, original.PixelFormat);
        }
    }
}
