/*
 * Produces a vertical strip of filter results for one page. After AutoRotate.FixImageOrientation
 * runs, each filter gets the same source bitmap, and the source and then every result are drawn
 * top to bottom on a white canvas, one source-sized slot each. Apply uses a fixed list of eight
 * wrappers, while ApplyFilterList does the same for a list the caller supplies. Each static
 * wrapper gets its filter from build by name, plus an intensity for RotateBicubic, and applies it,
 * so all share the Func<Bitmap, Bitmap> shape a list needs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

namespace ZenmeTia.Filtering
{
    class MultiFiltro : IFilter
    {
        public static Bitmap Deskewing2_Grayscale(Bitmap bitmap)
        {
            return build("Deskewing2_Grayscale").Apply(bitmap);
        }

        public static Bitmap Deskewing(Bitmap bitmap)
        {
            return build("Deskewing").Apply(bitmap);
        }

        public static Bitmap Sharpen(Bitmap bitmap)
        {
            return build("Sharpen").Apply(bitmap);
        }

        public static Bitmap Contrast(Bitmap bitmap)
        {
            return build("Contrast").Apply(bitmap);
        }

        public static Bitmap Brightness(Bitmap bitmap)
        {
            return build("Brightness").Apply(bitmap);
        }

        public static Bitmap RotateBicubic(Bitmap bitmap, int intensity)
        {
            return build("RotateBicubic", intensity).Apply(bitmap);
        }

        /// <summary>
        /// The _0, _1 and _N1 wrappers set the intensity to 0, 1 and -1, so the rotation can go in
        /// a list without an argument.
        /// </summary>
        public static Bitmap RotateBicubic_0(Bitmap bitmap)
        {
            return RotateBicubic(bitmap, 0);
        }

        public static Bitmap RotateBicubic_1(Bitmap bitmap)
        {
            return RotateBicubic(bitmap, 1);
        }

        public static Bitmap RotateBicubic_N1(Bitmap bitmap)
        {
            return RotateBicubic(bitmap, -1);
        }

        public override Bitmap Apply(Bitmap bitmap) 
        {
            AutoRotate.FixImageOrientation(bitmap);

            List<Func<Bitmap, Bitmap>> funcoes = new List<Func<Bitmap, Bitmap>>();
            funcoes.Add(Deskewing2_Grayscale);
            funcoes.Add(Deskewing);
            funcoes.Add(Sharpen);
            funcoes.Add(Contrast);
            funcoes.Add(Brightness);

            funcoes.Add(RotateBicubic_0);
            funcoes.Add(RotateBicubic_1);
            funcoes.Add(RotateBicubic_N1);

            Bitmap[] bitmaps = new Bitmap[funcoes.Count];
            for (int i = 0; i < funcoes.Count; i++)
            {
                // The results are independent alternatives, not a chain, since no function sees
                // another's output.
                bitmaps[i] = funcoes[i](bitmap);
            }

            // Eight functions give nine slots, so an 800x1000 page becomes an 800x9000 canvas with
            // slots starting at Y 0, 1000, ... 8000.
            Bitmap image = new Bitmap(bitmap, bitmap.Width, bitmap.Height * (funcoes.Count + 1));
            using (Graphics g = Graphics.FromImage(image))
            {
                // This Bitmap constructor draws the source stretched over the whole canvas, so the
                // canvas is cleared to white before the slots are filled.
                g.Clear(Color.White);
                int width = image.Width;
                int height = image.Height / (funcoes.Count + 1);
                Rectangle rect = new Rectangle(0, 0, width, height);
                g.DrawImage(bitmap, rect);
                for (int i = 0; i < funcoes.Count; i++)
                {
                    rect.Y += height;
                    // Drawing into the slot rectangle scales each result to the source size, so a
                    // larger rotated output is shrunk to fit.
                    g.DrawImage(bitmaps[i], rect);
                }
            }

            return image;
        }

        public static Bitmap ApplyFilterList(Bitmap bitmap, List<Func<Bitmap, Bitmap>> filters)
        {
            AutoRotate.FixImageOrientation(bitmap);

            // An empty list returns the input itself instead of a one-slot copy.
            if (filters.Count == 0)
                return bitmap;

            Bitmap[] bitmaps = new Bitmap[filters.Count];
            for (int i = 0; i < filters.Count; i++)
            {
                bitmaps[i] = filters[i](bitmap);
            }

            Bitmap image = new Bitmap(bitmap, bitmap.Width, bitmap.Height * (filters.Count + 1));
            using (Graphics g = Graphics.FromImage(image))
            {
                g.Clear(Color.White);
                int width = image.Width;
                int height = image.Height / (filters.Count + 1);
                Rectangle rect = new Rectangle(0, 0, width, height);
                g.DrawImage(bitmap, rect);
                for (int i = 0; i < filters.Count; i++)
                {
                    rect.Y += height;
                    g.DrawImage(bitmaps[i], rect);
                }
            }

            return image;
        }
    }
}
