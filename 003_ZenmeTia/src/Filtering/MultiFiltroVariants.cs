/*
 * Three preset filter lists for MultiFiltro.ApplyFilterList, which also runs
 * AutoRotate.FixImageOrientation first. Each class returns the page stacked over two, three or six
 * filtered copies.
 */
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
    /// <summary>
    /// Grayscale deskew beside an intensity-0 bicubic rotation, so the output is three page-heights
    /// tall.
    /// </summary>
    class MultiFiltro_DoisFiltros : IFilter
    {
        public override Bitmap Apply(Bitmap bitmap)
        {
            // Each function gets the same page; the page and the results are stacked in list order.
            List<Func<Bitmap, Bitmap>> functions = new List<Func<Bitmap, Bitmap>>() 
            {
                 MultiFiltro.Deskewing2_Grayscale,
                 MultiFiltro.RotateBicubic_0
            };

            return MultiFiltro.ApplyFilterList(bitmap, functions);
        }
    }

    /// <summary>
    /// Plain deskew and bicubic rotations at -1 and 1, so the output is four page-heights tall.
    /// </summary>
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

            return MultiFiltro.ApplyFilterList(bitmap, functions);
        }
    }

    /// <summary>
    /// All of MultiFiltro.Apply's list except Brightness and RotateBicubic_0, giving seven slots.
    /// </summary>
    class MultiFiltro_SeisFiltros : IFilter
    {
        public override Bitmap Apply(Bitmap bitmap)
        {
            List<Func<Bitmap, Bitmap>> functions = new List<Func<Bitmap, Bitmap>>()
            {
                    MultiFiltro.Deskewing2_Grayscale,
                    MultiFiltro.Deskewing,
                    MultiFiltro.Sharpen,
                    MultiFiltro.Contrast,
                    MultiFiltro.RotateBicubic_N1,
                    MultiFiltro.RotateBicubic_1,
            };

            return MultiFiltro.ApplyFilterList(bitmap, functions);
        }
    }
}
