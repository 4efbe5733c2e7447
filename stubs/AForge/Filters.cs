// Stand-in for the AForge.Imaging.Filters that ZenmeTia calls (Grayscale, Threshold, BradleyLocalThresholding,
// Dilatation, Sharpen, GaussianSharpen, Median, ConservativeSmoothing, HistogramEqualization, Invert, Sepia,
// BrightnessCorrection, ContrastCorrection, HueModifier, SaturationCorrection, ColorFiltering, LevelsLinear,
// RotateBilinear, RotateBicubic): each does its pixel work on 8bpp grayscale and 24/32bpp colour bitmaps.
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace AForge.Imaging.Filters
{
    /// <summary>A filter that changes pixels where they are; Apply works on a copy.</summary>
    public abstract class BaseInPlaceFilter
    {
        public Bitmap Apply(Bitmap image)
        {
            var copy = Pixels.Copy(image);
            ApplyInPlace(copy);
            return copy;
        }

        public void ApplyInPlace(Bitmap image)
        {
            Check(image);
            using (var p = new Pixels(image)) Process(p);
        }

        protected virtual void Check(Bitmap image) { Pixels.BytesPerPixel(image.PixelFormat); }
        private protected abstract void Process(Pixels p);

        protected static byte Clamp(double v) { return (byte)(v < 0 ? 0 : v > 255 ? 255 : (int)(v + 0.5)); }

        /// <summary>Runs f on every colour channel (alpha left alone) of every pixel.</summary>
        private protected static void EachChannel(Pixels p, Func<byte, int, byte> f)
        {
            int channels = p.Bpp == 1 ? 1 : 3;
            for (int y = 0; y < p.Height; y++)
                for (int x = 0, i = y * p.Stride; x < p.Width; x++, i += p.Bpp)
                    for (int c = 0; c < channels; c++) p.Data[i + c] = f(p.Data[i + c], c);
        }

        /// <summary>Runs f on every pixel as (r, g, b), writing back what it returns.</summary>
        private protected static void EachColor(Pixels p, Func<byte, byte, byte, Color> f)
        {
            if (p.Bpp == 1) throw new NotSupportedException("Only colour images are supported.");
            for (int y = 0; y < p.Height; y++)
                for (int x = 0, i = y * p.Stride; x < p.Width; x++, i += p.Bpp)
                {
                    var c = f(p.Data[i + 2], p.Data[i + 1], p.Data[i]);
                    p.Data[i + 2] = c.R; p.Data[i + 1] = c.G; p.Data[i] = c.B;
                }
        }

        /// <summary>For each pixel and channel, f gets the clamped 3x3 neighbourhood (row-major, centre at 4).</summary>
        private protected static void Neighbourhood(Pixels p, int radius, Func<byte[], byte> f)
        {
            var src = (byte[])p.Data.Clone();
            int channels = p.Bpp == 1 ? 1 : 3, side = 2 * radius + 1;
            var win = new byte[side * side];
            for (int y = 0; y < p.Height; y++)
                for (int x = 0; x < p.Width; x++)
                    for (int c = 0; c < channels; c++)
                    {
                        int k = 0;
                        for (int dy = -radius; dy <= radius; dy++)
                            for (int dx = -radius; dx <= radius; dx++)
                            {
                                int yy = System.Math.Min(p.Height - 1, System.Math.Max(0, y + dy));
                                int xx = System.Math.Min(p.Width - 1, System.Math.Max(0, x + dx));
                                win[k++] = src[yy * p.Stride + xx * p.Bpp + c];
                            }
                        p.Data[y * p.Stride + x * p.Bpp + c] = f(win);
                    }
        }

        /// <summary>Convolves each channel with a square kernel, dividing by its sum (1 when the sum is 0).</summary>
        private protected static void Convolve(Pixels p, double[,] kernel)
        {
            int size = kernel.GetLength(0);
            double div = 0;
            foreach (double k in kernel) div += k;
            if (div == 0) div = 1;
            // Near edges, this stub repeats the nearest border pixel and divides by the full
            // kernel sum. AForge's Convolution by default (DynamicDivisorForEdges) leaves out
            // kernel cells that fall outside the image and divides by the sum of the rest, so
            // Sharpen and GaussianSharpen results along the border differ from the library's.
            Neighbourhood(p, size / 2, w =>
            {
                double s = 0;
                for (int i = 0; i < w.Length; i++) s += w[i] * kernel[i / size, i % size];
                return Clamp(s / div);
            });
        }
    }

    /// <summary>Colour to 8bpp grayscale: gray = cr·R + cg·G + cb·B.</summary>
    public class Grayscale
    {
        public static class CommonAlgorithms
        {
            public static readonly Grayscale BT709 = new Grayscale(0.2125, 0.7154, 0.0721);
            public static readonly Grayscale RMY = new Grayscale(0.5, 0.419, 0.081);
            public static readonly Grayscale Y = new Grayscale(0.299, 0.587, 0.114);
        }

        public readonly double RedCoefficient, GreenCoefficient, BlueCoefficient;

        public Grayscale(double cr, double cg, double cb) { RedCoefficient = cr; GreenCoefficient = cg; BlueCoefficient = cb; }

        public Bitmap Apply(Bitmap image)
        {
            if (Pixels.BytesPerPixel(image.PixelFormat) == 1)
                throw new NotSupportedException("Grayscale needs a colour image.");
            var gray = Pixels.NewGray(image.Width, image.Height);
            using (var src = new Pixels(image, false))
            using (var dst = new Pixels(gray))
                for (int y = 0; y < src.Height; y++)
                    for (int x = 0, i = y * src.Stride; x < src.Width; x++, i += src.Bpp)
                        dst.Data[y * dst.Stride + x] = (byte)System.Math.Min(255, RedCoefficient * src.Data[i + 2]
                            + GreenCoefficient * src.Data[i + 1] + BlueCoefficient * src.Data[i]);
            return gray;
        }
    }

    /// <summary>
    /// Pixels at or above the threshold turn white, the rest black. Meant for 8bpp; a colour image (what libgdiplus
    /// hands back when asked to Clone into 8bpp) is thresholded channel by channel.
    /// </summary>
    public class Threshold : BaseInPlaceFilter
    {
        public int ThresholdValue { get; set; }
        public Threshold() : this(128) { }
        public Threshold(int threshold) { ThresholdValue = threshold; }
        /// <summary>
        /// AForge's own Threshold accepts only grayscale formats and throws for 24/32bpp colour
        /// input, so per-channel thresholding of colour images happens only with this stub.
        /// </summary>
        private protected override void Process(Pixels p) { EachChannel(p, (v, c) => (byte)(v >= ThresholdValue ? 255 : 0)); }
    }

    /// <summary>8bpp: a pixel turns black when it is darker than its 41x41 window's mean by more than 15%.</summary>
    public class BradleyLocalThresholding : BaseInPlaceFilter
    {
        public int WindowSize { get; set; } = 41;
        public float PixelBrightnessDifferenceLimit { get; set; } = 0.15f;
        protected override void Check(Bitmap image) { Pixels.RequireGray(image); }

        private protected override void Process(Pixels p)
        {
            int w = p.Width, h = p.Height, r = WindowSize / 2;
            var sum = new long[h + 1, w + 1];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    sum[y + 1, x + 1] = p.Data[y * p.Stride + x] + sum[y, x + 1] + sum[y + 1, x] - sum[y, x];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int x1 = System.Math.Max(0, x - r), y1 = System.Math.Max(0, y - r);
                    int x2 = System.Math.Min(w, x + r + 1), y2 = System.Math.Min(h, y + r + 1);
                    double mean = (double)(sum[y2, x2] - sum[y1, x2] - sum[y2, x1] + sum[y1, x1]) / ((x2 - x1) * (y2 - y1));
                    int i = y * p.Stride + x;
                    p.Data[i] = (byte)(p.Data[i] < mean * (1 - PixelBrightnessDifferenceLimit) ? 0 : 255);
                }
        }
    }

    /// <summary>Each pixel takes the largest value of its 3x3 neighbourhood.</summary>
    public class Dilatation : BaseInPlaceFilter
    {
        private protected override void Process(Pixels p)
        {
            Neighbourhood(p, 1, w => { byte m = 0; foreach (byte v in w) if (v > m) m = v; return m; });
        }
    }

    public class Sharpen : BaseInPlaceFilter
    {
        private protected override void Process(Pixels p) { Convolve(p, new double[,] { { 0, -1, 0 }, { -1, 5, -1 }, { 0, -1, 0 } }); }
    }

    /// <summary>Unsharp masking: twice the pixel minus its Gaussian blur (sigma, size).</summary>
    public class GaussianSharpen : BaseInPlaceFilter
    {
        private readonly double sigma;
        private readonly int size;

        public GaussianSharpen(double sigma = 1.4, int size = 5) { this.sigma = sigma; this.size = size | 1; }

        private protected override void Process(Pixels p)
        {
            var k = new double[size, size];
            double total = 0;
            for (int y = 0; y < size; y++)
                for (int x = 0; x < size; x++)
                {
                    int dx = x - size / 2, dy = y - size / 2;
                    total += k[y, x] = -System.Math.Exp(-(dx * dx + dy * dy) / (2 * sigma * sigma));
                }
            k[size / 2, size / 2] += -2 * total;
            Convolve(p, k);
        }
    }

    /// <summary>Each channel takes the median of its 3x3 neighbourhood.</summary>
    public class Median : BaseInPlaceFilter
    {
        private protected override void Process(Pixels p) { Neighbourhood(p, 1, w => { Array.Sort(w); return w[w.Length / 2]; }); }
    }

    /// <summary>Each channel is kept within the range of its 8 neighbours.</summary>
    public class ConservativeSmoothing : BaseInPlaceFilter
    {
        private protected override void Process(Pixels p)
        {
            Neighbourhood(p, 1, w =>
            {
                byte min = 255, max = 0;
                for (int i = 0; i < w.Length; i++)
                    if (i != 4) { if (w[i] < min) min = w[i]; if (w[i] > max) max = w[i]; }
                return w[4] < min ? min : w[4] > max ? max : w[4];
            });
        }
    }

    /// <summary>Spreads each channel's values over 0..255 by its cumulative histogram.</summary>
    public class HistogramEqualization : BaseInPlaceFilter
    {
        private protected override void Process(Pixels p)
        {
            int channels = p.Bpp == 1 ? 1 : 3;
            var maps = new byte[channels][];
            for (int c = 0; c < channels; c++)
            {
                var hist = new int[256];
                for (int y = 0; y < p.Height; y++)
                    for (int x = 0; x < p.Width; x++) hist[p.Data[y * p.Stride + x * p.Bpp + c]]++;
                maps[c] = new byte[256];
                long cum = 0, total = (long)p.Width * p.Height;
                for (int v = 0; v < 256; v++) { cum += hist[v]; maps[c][v] = Clamp(255.0 * cum / total); }
            }
            EachChannel(p, (v, c) => maps[c][v]);
        }
    }

    public class Invert : BaseInPlaceFilter
    {
        private protected override void Process(Pixels p) { EachChannel(p, (v, c) => (byte)(255 - v)); }
    }

    /// <summary>Brown tone: the pixel's luminance Y with a fixed warm tint.</summary>
    public class Sepia : BaseInPlaceFilter
    {
        private protected override void Process(Pixels p)
        {
            EachColor(p, (r, g, b) =>
            {
                double y = 0.299 * r + 0.587 * g + 0.114 * b;
                return Color.FromArgb(Clamp(y + 39), Clamp(y + 14), Clamp(y - 32));
            });
        }
    }

    /// <summary>Adds the adjustment to every channel.</summary>
    public class BrightnessCorrection : BaseInPlaceFilter
    {
        public int AdjustValue { get; set; }
        public BrightnessCorrection(int adjustValue) { AdjustValue = adjustValue; }
        private protected override void Process(Pixels p) { EachChannel(p, (v, c) => Clamp(v + AdjustValue)); }
    }

    /// <summary>Positive factor stretches factor..255-factor over 0..255; negative squeezes 0..255 into -factor..255+factor.</summary>
    public class ContrastCorrection : BaseInPlaceFilter
    {
        public int Factor { get; set; }
        public ContrastCorrection(int factor) { Factor = System.Math.Max(-127, System.Math.Min(127, factor)); }

        private protected override void Process(Pixels p)
        {
            int f = Factor;
            if (f >= 0) EachChannel(p, (v, c) => Clamp((v - f) * 255.0 / (255 - 2 * f)));
            else EachChannel(p, (v, c) => Clamp(-f + v * (255 + 2.0 * f) / 255));
        }
    }

    /// <summary>Gives every pixel the hue (degrees), keeping its saturation and lightness.</summary>
    public class HueModifier : BaseInPlaceFilter
    {
        public int Hue { get; set; }
        public HueModifier(int hue) { Hue = ((hue % 360) + 360) % 360; }
        private protected override void Process(Pixels p) { EachColor(p, (r, g, b) => Hsl.Change(r, g, b, (h, s) => { h = Hue; return Tuple.Create(h, s); })); }
    }

    /// <summary>Scales every pixel's saturation by 1 + adjust (adjust within -1..1).</summary>
    public class SaturationCorrection : BaseInPlaceFilter
    {
        public float AdjustValue { get; set; }
        public SaturationCorrection(float adjustValue) { AdjustValue = System.Math.Max(-1, System.Math.Min(1, adjustValue)); }
        private protected override void Process(Pixels p)
        {
            EachColor(p, (r, g, b) => Hsl.Change(r, g, b, (h, s) => Tuple.Create(h, System.Math.Min(1, s * (1 + AdjustValue)))));
        }
    }

    /// <summary>Keeps pixels whose three channels all lie in their ranges; the others are filled with FillColor.</summary>
    public class ColorFiltering : BaseInPlaceFilter
    {
        public IntRange Red { get; set; } = new IntRange(0, 255);
        public IntRange Green { get; set; } = new IntRange(0, 255);
        public IntRange Blue { get; set; } = new IntRange(0, 255);
        public RGB FillColor { get; set; } = new RGB(0, 0, 0);

        private protected override void Process(Pixels p)
        {
            // There is no FillOutsideRange switch here, so pixels outside the ranges are always
            // filled. That matches AForge's default of true, but AForge can also be set to fill
            // the pixels inside the ranges instead.
            EachColor(p, (r, g, b) => Red.IsInside(r) && Green.IsInside(g) && Blue.IsInside(b)
                ? Color.FromArgb(r, g, b) : Color.FromArgb(FillColor.Red, FillColor.Green, FillColor.Blue));
        }
    }

    /// <summary>Maps each channel's input range linearly onto 0..255, clamping outside it.</summary>
    public class LevelsLinear : BaseInPlaceFilter
    {
        public IntRange InRed { get; set; } = new IntRange(0, 255);
        public IntRange InGreen { get; set; } = new IntRange(0, 255);
        public IntRange InBlue { get; set; } = new IntRange(0, 255);

        private protected override void Process(Pixels p)
        {
            var ranges = p.Bpp == 1 ? new[] { InGreen } : new[] { InBlue, InGreen, InRed };
            EachChannel(p, (v, c) =>
            {
                var r = ranges[c];
                return r.Max <= r.Min ? (byte)(v <= r.Min ? 0 : 255) : Clamp((v - r.Min) * 255.0 / (r.Max - r.Min));
            });
        }
    }

    /// <summary>Turns the image counter-clockwise by the angle (degrees) onto a canvas grown to hold it all, or of the same size with KeepSize.</summary>
    public abstract class BaseRotateFilter
    {
        public double Angle { get; }
        public Color FillColor { get; set; } = Color.Black;
        public bool KeepSize { get; set; }
        protected BaseRotateFilter(double angle) { Angle = angle; }

        /// <summary>Value of channel c at the real source position (x, y), or -1 when it lies outside.</summary>
        private protected abstract double Sample(Pixels p, double x, double y, int c);

        private protected static double At(Pixels p, int x, int y, int c)
        {
            x = System.Math.Min(p.Width - 1, System.Math.Max(0, x));
            y = System.Math.Min(p.Height - 1, System.Math.Max(0, y));
            return p.Data[y * p.Stride + x * p.Bpp + c];
        }

        public Bitmap Apply(Bitmap image)
        {
            int bpp = Pixels.BytesPerPixel(image.PixelFormat);
            double rad = Angle * System.Math.PI / 180, cos = System.Math.Cos(rad), sin = System.Math.Sin(rad);
            int w = image.Width, h = image.Height;
            int nw = KeepSize ? w : (int)System.Math.Round(System.Math.Abs(w * cos) + System.Math.Abs(h * sin));
            int nh = KeepSize ? h : (int)System.Math.Round(System.Math.Abs(w * sin) + System.Math.Abs(h * cos));
            var result = bpp == 1 ? Pixels.NewGray(nw, nh) : new Bitmap(nw, nh, image.PixelFormat);
            var fill = bpp == 1 ? new[] { (FillColor.R + FillColor.G + FillColor.B) / 3 }
                                : new int[] { FillColor.B, FillColor.G, FillColor.R, 255 };
            using (var src = new Pixels(image, false))
            using (var dst = new Pixels(result))
                for (int y = 0; y < nh; y++)
                    for (int x = 0; x < nw; x++)
                    {
                        double dx = x - (nw - 1) / 2.0, dy = y - (nh - 1) / 2.0;
                        double sx = cos * dx - sin * dy + (w - 1) / 2.0, sy = sin * dx + cos * dy + (h - 1) / 2.0;
                        bool inside = sx > -0.5 && sy > -0.5 && sx < w - 0.5 && sy < h - 0.5;
                        for (int c = 0; c < bpp; c++)
                            dst.Data[y * dst.Stride + x * bpp + c] = !inside ? (byte)fill[c]
                                : c == 3 ? src.Data[(int)System.Math.Round(sy) * src.Stride + (int)System.Math.Round(sx) * bpp + 3]
                                : Clamp(Sample(src, sx, sy, c));
                    }
            return result;
        }

        private static byte Clamp(double v) { return (byte)(v < 0 ? 0 : v > 255 ? 255 : (int)(v + 0.5)); }
    }

    public class RotateBilinear : BaseRotateFilter
    {
        public RotateBilinear(double angle) : base(angle) { }

        private protected override double Sample(Pixels p, double x, double y, int c)
        {
            int x0 = (int)System.Math.Floor(x), y0 = (int)System.Math.Floor(y);
            double fx = x - x0, fy = y - y0;
            return (At(p, x0, y0, c) * (1 - fx) + At(p, x0 + 1, y0, c) * fx) * (1 - fy)
                 + (At(p, x0, y0 + 1, c) * (1 - fx) + At(p, x0 + 1, y0 + 1, c) * fx) * fy;
        }
    }

    public class RotateBicubic : BaseRotateFilter
    {
        public RotateBicubic(double angle) : base(angle) { }

        private static double Kernel(double t)
        {
            t = System.Math.Abs(t);
            return t <= 1 ? 1.5 * t * t * t - 2.5 * t * t + 1 : t < 2 ? -0.5 * t * t * t + 2.5 * t * t - 4 * t + 2 : 0;
        }

        private protected override double Sample(Pixels p, double x, double y, int c)
        {
            int x0 = (int)System.Math.Floor(x), y0 = (int)System.Math.Floor(y);
            double s = 0;
            for (int j = -1; j <= 2; j++)
                for (int i = -1; i <= 2; i++)
                    s += At(p, x0 + i, y0 + j, c) * Kernel(x - x0 - i) * Kernel(y - y0 - j);
            return s;
        }
    }

    /// <summary>RGB ↔ HSL, for the hue and saturation filters.</summary>
    internal static class Hsl
    {
        public static Color Change(byte r, byte g, byte b, Func<double, double, Tuple<double, double>> f)
        {
            double rf = r / 255.0, gf = g / 255.0, bf = b / 255.0;
            double max = System.Math.Max(rf, System.Math.Max(gf, bf)), min = System.Math.Min(rf, System.Math.Min(gf, bf));
            double l = (max + min) / 2, d = max - min, h = 0, s = 0;
            if (d > 0)
            {
                s = l > 0.5 ? d / (2 - max - min) : d / (max + min);
                h = max == rf ? (gf - bf) / d + (gf < bf ? 6 : 0) : max == gf ? (bf - rf) / d + 2 : (rf - gf) / d + 4;
                h *= 60;
            }
            var hs = f(h, s);
            h = hs.Item1 / 360; s = hs.Item2;
            if (s == 0) { byte v = (byte)System.Math.Round(l * 255); return Color.FromArgb(v, v, v); }
            double q = l < 0.5 ? l * (1 + s) : l + s - l * s, p = 2 * l - q;
            Func<double, byte> ch = t =>
            {
                t = t < 0 ? t + 1 : t > 1 ? t - 1 : t;
                double v = t < 1 / 6.0 ? p + (q - p) * 6 * t : t < 0.5 ? q : t < 2 / 3.0 ? p + (q - p) * (2 / 3.0 - t) * 6 : p;
                return (byte)System.Math.Round(v * 255);
            };
            return Color.FromArgb(ch(h + 1 / 3.0), ch(h), ch(h - 1 / 3.0));
        }
    }
}
