using System;
using System.Collections.Generic;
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
    class MultiFiltro_DoisFiltros : IFilter
    {
        public override Bitmap Apply(Bitmap bitmap)
        {
            // Functions run in list order, so each one sees the output of the previous one.
            List<Func<Bitmap, Bitmap>> functions = new List<Func<Bitmap, Bitmap>>() 
            {
                 MultiFiltro.Deskewing2_Grayscale,
                 MultiFiltro.RotateBicubic_0
            };

            // The chained result is not assigned, so the returned bitmap is the input object.
            MultiFiltro.ApplyFilterList(bitmap, functions);
            return bitmap;
        }
    }

    class MultiFiltro_TresFiltros : IFilter
    {
        public override Bitmap Apply(Bitmap bitmap)
        {
            List<Func<Bitmap, Bitmap>> functions = new List<Func<Bitmap, Bitmap>>()
            {
                MultiFiltro.Deskewing,
                MultiFiltro.RotateBicubic_N1,
                MultiFiltro.RotateBicubic_1
            };

            MultiFiltro.ApplyFilterList(bitmap, functions);
            return bitmap;
        }
    }

    class MultiFiltro_SeisFiltros : IFilter
    {
        public override Bitmap Apply(Bitmap bitmap)
        {
            // Deskewing runs before sharpening and contrast, with the two small opposite rotations
            // applied last.
            List<Func<Bitmap, Bitmap>> functions = new List<Func<Bitmap, Bitmap>>()
            {
                    MultiFiltro.Deskewing2_Grayscale,
                    MultiFiltro.Deskewing,
                    MultiFiltro.Sharpen,
                    MultiFiltro.Contrast,
                    MultiFiltro.RotateBicubic_N1,
                    MultiFiltro.RotateBicubic_1,
            };

            MultiFiltro.ApplyFilterList(bitmap, functions);
            return bitmap;
        }
    }
}
