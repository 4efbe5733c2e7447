// Stand-in for AForge.NET's IntRange (AForge), RGB, ImageStatistics and DocumentSkewChecker (AForge.Imaging) and
// Histogram (AForge.Math): only the members ZenmeTia calls, working on 8bpp grayscale and 24/32bpp colour bitmaps.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace AForge
{
    /// <summary>Inclusive integer range.</summary>
    public class IntRange
    {
        /// <summary>
        /// IntRange is a class in this stub, so one range object assigned to several properties is
        /// shared and changing it changes them all. In AForge, IntRange is a struct and is copied
        /// on assignment.
        /// </summary>
        public int Min { get; set; }
        public int Max { get; set; }
        public IntRange(int min, int max) { Min = min; Max = max; }
        public bool IsInside(int x) { return x >= Min && x <= Max; }
    }
}

namespace AForge.Math
{
    /// <summary>Histogram of one channel: counts per value, lowest and highest value present.</summary>
    public class Histogram
    {
        public int[] Values { get; }
        public int Min { get; }
        public int Max { get; }
        public Histogram(int[] values)
        {
            Values = values;
            Min = Array.FindIndex(values, v => v != 0);
            Max = Array.FindLastIndex(values, v => v != 0);
            if (Min < 0) Min = Max = 0;
        }
    }
}

namespace AForge.Imaging
{
    using AForge.Math;

    /// <summary>An RGB colour.</summary>
    public class RGB
    {
        public byte Red, Green, Blue;
        public RGB(byte red, byte green, byte blue) { Red = red; Green = green; Blue = blue; }
    }

    /// <summary>Pixel bytes of a bitmap, copied out with LockBits and written back by Dispose.</summary>
    internal sealed class Pixels : IDisposable
    {
        public readonly int Width, Height, Stride, Bpp;
        public readonly byte[] Data;
        private readonly Bitmap bitmap;
        private readonly BitmapData locked;

        public Pixels(Bitmap bitmap, bool write = true)
        {
            Bpp = BytesPerPixel(bitmap.PixelFormat);
            this.bitmap = write ? bitmap : null;
            locked = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height),
                write ? ImageLockMode.ReadWrite : ImageLockMode.ReadOnly, bitmap.PixelFormat);
            Width = bitmap.Width; Height = bitmap.Height; Stride = locked.Stride;
            Data = Read(locked);
            if (!write) bitmap.UnlockBits(locked);
        }

        public static byte[] Read(BitmapData d)
        {
            var data = new byte[System.Math.Abs(d.Stride) * d.Height];
            Marshal.Copy(d.Scan0, data, 0, data.Length);
            return data;
        }

        public static int BytesPerPixel(PixelFormat f)
        {
            switch (f)
            {
                case PixelFormat.Format8bppIndexed: return 1;
                case PixelFormat.Format24bppRgb: return 3;
                case PixelFormat.Format32bppRgb:
                case PixelFormat.Format32bppArgb:
                case PixelFormat.Format32bppPArgb: return 4;
            }
            // This stub throws NotSupportedException for unsupported formats, and RequireGray does
            // the same. AForge throws its UnsupportedImageFormatException instead, so catch blocks
            // written for one do not catch the other.
            throw new NotSupportedException("Unsupported pixel format of the source image: " + f);
        }

        public static void RequireGray(Bitmap b)
        {
            if (b.PixelFormat != PixelFormat.Format8bppIndexed)
                throw new NotSupportedException("Only 8bpp grayscale images are supported, got " + b.PixelFormat);
        }

        /// <summary>A new 8bpp bitmap with a gray palette.</summary>
        public static Bitmap NewGray(int width, int height)
        {
            var b = new Bitmap(width, height, PixelFormat.Format8bppIndexed);
            var palette = b.Palette;
            for (int i = 0; i < 256; i++) palette.Entries[i] = Color.FromArgb(i, i, i);
            b.Palette = palette;
            return b;
        }

        public static Bitmap Copy(Bitmap b)
        {
            if (b.PixelFormat != PixelFormat.Format8bppIndexed)
                return b.Clone(new Rectangle(0, 0, b.Width, b.Height), b.PixelFormat);
            var copy = NewGray(b.Width, b.Height);
            using (var src = new Pixels(b, false))
            using (var dst = new Pixels(copy)) Buffer.BlockCopy(src.Data, 0, dst.Data, 0, src.Data.Length);
            return copy;
        }

        public void Dispose()
        {
            if (bitmap == null) return;
            Marshal.Copy(Data, 0, locked.Scan0, Data.Length);
            bitmap.UnlockBits(locked);
        }
    }

    /// <summary>Per-channel histograms: Red/Green/Blue for colour images, Gray for 8bpp ones (the others null).</summary>
    public class ImageStatistics
    {
        public Histogram Red { get; }
        public Histogram Green { get; }
        public Histogram Blue { get; }
        public Histogram Gray { get; }

        public ImageStatistics(Bitmap image)
        {
            using (var p = new Pixels(image, false))
            {
                var h = new int[p.Bpp == 1 ? 1 : 3][];
                for (int c = 0; c < h.Length; c++) h[c] = new int[256];
                for (int y = 0; y < p.Height; y++)
                    for (int x = 0, i = y * p.Stride; x < p.Width; x++, i += p.Bpp)
                        for (int c = 0; c < h.Length; c++) h[c][p.Data[i + c]]++;
                if (p.Bpp == 1) { Gray = new Histogram(h[0]); return; }
                Blue = new Histogram(h[0]); Green = new Histogram(h[1]); Red = new Histogram(h[2]);
            }
        }
    }

    /// <summary>
    /// Measures the skew of text lines on an 8bpp page: the lower edges of dark strokes are projected along each
    /// candidate angle (±30°), and the angle whose projection is most sharply peaked wins. A positive result means
    /// the lines rise to the right (turned counter-clockwise); rotating by its negative straightens the page.
    /// </summary>
    public class DocumentSkewChecker
    {
        public double MaxSkewToDetect { get; set; } = 30;

        public double GetSkewAngle(Bitmap image)
        {
            Pixels.RequireGray(image);
            using (var p = new Pixels(image, false)) return Angle(p.Data, p.Stride, p.Width, p.Height);
        }

        public double GetSkewAngle(BitmapData imageData)
        {
            if (imageData.PixelFormat != PixelFormat.Format8bppIndexed)
                throw new NotSupportedException("Only 8bpp grayscale images are supported, got " + imageData.PixelFormat);
            return Angle(Pixels.Read(imageData), imageData.Stride, imageData.Width, imageData.Height);
        }

        private double Angle(byte[] data, int stride, int width, int height)
        {
            var xs = new System.Collections.Generic.List<int>();
            var ys = new System.Collections.Generic.List<int>();
            for (int y = 0; y < height - 1; y++)
                for (int x = 0; x < width; x++)
                    if (data[y * stride + x] < 128 && data[(y + 1) * stride + x] >= 128) { xs.Add(x); ys.Add(y); }
            if (xs.Count == 0) return 0;

            Func<double, double> score = deg =>
            {
                double t = System.Math.Tan(deg * System.Math.PI / 180);
                int off = (int)(System.Math.Abs(t) * width) + 1;
                var bins = new int[height + 2 * off + 2];
                for (int i = 0; i < xs.Count; i++) bins[(int)System.Math.Round(ys[i] + xs[i] * t) + off]++;
                double s = 0;
                foreach (int b in bins) s += (double)b * b;
                return s;
            };
            double best = 0, bestScore = score(0);
            // AForge's DocumentSkewChecker finds lines with a Hough transform. This stub searches
            // in 0.5° steps and then in 0.05° steps around the best angle, so its angles need not
            // match the library's to the last fraction of a degree.
            for (double a = -MaxSkewToDetect; a <= MaxSkewToDetect; a += 0.5)
            {
                double s = score(a);
                if (s > bestScore) { bestScore = s; best = a; }
            }
            double coarse = best;
            for (double a = coarse - 0.5; a <= coarse + 0.5; a += 0.05)
            {
                double s = score(a);
                if (s > bestScore) { bestScore = s; best = a; }
            }
            return System.Math.Round(best, 2);
        }
    }
}
