/*
 * Tests the ZenmeTia image library: opening multi-page TIFF and PDF files as pages with bitmaps
 * and text layers, building filters by name, and checking what each filter does to known pixels.
 * It also tests saving and loading filter chains and profiles, and cutting profile regions out of
 * filtered pages. Inputs are made on the spot: solid or text bitmaps drawn with System.Drawing, a
 * TIFF written byte by byte, and PDFs built with PdfPig or written by hand. All of them go into a
 * temporary folder that each test instance creates and Dispose removes. Pixel checks rely on fixed
 * sample geometry, so Sample, TextPage and the coordinates read in the asserts must change
 * together.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Xml;
using BrireRex.Basic;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Graphics.Operations.TextShowing;
using UglyToad.PdfPig.Writer;
using Xunit;
using Filters = ZenmeTia.Filtering.Filters;
using IFilter = ZenmeTia.Filtering.IFilter;
using Profile = ZenmeTia.Profiling.Profile;
using ZtImage = ZenmeTia.Image;

namespace Tests.ZenmeTia
{
    public class ZenmeTiaTests : IDisposable
    {
        /// <summary>
        /// One folder per test instance, since xUnit makes a new instance for every test.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "zt-" + Guid.NewGuid().ToString("N"));

        public ZenmeTiaTests() { Directory.CreateDirectory(dir); }

        public void Dispose() { Directory.Delete(dir, true); }

        private static Bitmap Filled(int w, int h, Color c)
        {
            // Always 24bpp RGB, so GetPixel returns opaque colours that compare equal to Color
            // values through ToArgb.
            var b = new Bitmap(w, h, PixelFormat.Format24bppRgb);
            using (var g = Graphics.FromImage(b)) g.Clear(c);
            return b;
        }

        /// <summary>A page of black text lines, as a scanner would give it.</summary>
        private static Bitmap TextPage()
        {
            var b = Filled(700, 900, Color.White);
            using (var g = Graphics.FromImage(b))
            using (var font = new Font(FontFamily.GenericSerif, 22))
                for (int i = 0; i < 14; i++)
                    g.DrawString("O relatório anual da empresa mostra lucro", font, Brushes.Black, 30, 40 + i * 58);
            return b;
        }

        /// <summary>
        /// A multi-page TIFF, one solid RGB page per colour (written by hand: libgdiplus has no SaveAdd).
        /// </summary>
        private static void WriteTiff(string path, int w, int h, Color[] pages)
        {
            using (var bw = new BinaryWriter(File.Create(path)))
            {
                // Little-endian TIFF header, then the offset 8, which puts the first page's
                // directory right after the header.
                bw.Write(new byte[] { 0x49, 0x49, 42, 0 });
                bw.Write(8);
                for (int p = 0; p < pages.Length; p++)
                {
                    // The directory at ifd holds a 2-byte count, 13 entries of 12 bytes and a
                    // 4-byte next offset, so extra values start at bps. Three 2-byte sample sizes
                    // and two 8-byte resolutions take 22 bytes, so pixels start at bps + 22. For
                    // the first page, ifd is 8, bps 170 and data 192.
                    long ifd = bw.BaseStream.Position, bps = ifd + 2 + 13 * 12 + 4, data = bps + 22;
                    // Each row holds tag, type, count and value; values that don't fit in the
                    // entry point at bps, bps + 6 and bps + 14, where the lines after the
                    // directory write the sample sizes and the two resolutions.
                    var tags = new[,] { { 256, 3, 1, w }, { 257, 3, 1, h }, { 258, 3, 3, (int)bps }, { 259, 3, 1, 1 },
                        { 262, 3, 1, 2 }, { 273, 4, 1, (int)data }, { 277, 3, 1, 3 }, { 278, 3, 1, h },
                        { 279, 4, 1, w * h * 3 }, { 282, 5, 1, (int)bps + 6 }, { 283, 5, 1, (int)bps + 14 },
                        { 284, 3, 1, 1 }, { 296, 3, 1, 2 } };
                    bw.Write((short)13);
                    for (int t = 0; t < 13; t++)
                    {
                        bw.Write((short)tags[t, 0]); bw.Write((short)tags[t, 1]); bw.Write(tags[t, 2]);
                        // A single 2-byte value is padded with a zero short to fill the 4-byte
                        // field; anything else is written as one int, either the value itself or
                        // an offset.
                        if (tags[t, 1] == 3 && tags[t, 2] == 1) { bw.Write((short)tags[t, 3]); bw.Write((short)0); }
                        else bw.Write(tags[t, 3]);
                    }
                    // The next directory starts right after this page's pixels, and 0 ends the
                    // chain; for 30x20 pages the second directory starts at 192 + 1800 = 1992.
                    bw.Write(p + 1 < pages.Length ? (int)(data + w * h * 3) : 0);
                    bw.Write(new short[] { 8, 8, 8 }.SelectMany(BitConverter.GetBytes).ToArray());
                    // Two rationals of 96/1 each, at the offsets the resolution entries give.
                    bw.Write(new[] { 96, 1, 96, 1 }.SelectMany(BitConverter.GetBytes).ToArray());
                    // Uncompressed, with one R, G, B byte triple per pixel in a single strip
                    // holding every row.
                    for (int i = 0; i < w * h; i++) bw.Write(new[] { pages[p].R, pages[p].G, pages[p].B });
                }
            }
        }

        [Fact]
        public void OpensMultiPageTiffAndPagesThrough()
        {
            string path = Path.Combine(dir, "doc.tif");
            // Each colour is full in one channel and zero in the others, so pixels compare exactly
            // after reading.
            var colors = new[] { Color.Red, Color.Lime, Color.Blue };
            WriteTiff(path, 30, 20, colors);

            using (var image = new ZtImage(path))
            {
                Assert.Equal(3, image.Pages);
                Assert.Equal(colors[0].ToArgb(), image.Bitmap.GetPixel(5, 5).ToArgb());
                // Next past the last page stays there: 0, 1, 2, 2, so three calls end on blue, and
                // image itself now reads Index 2.
                Assert.Equal(colors[2].ToArgb(), image.Next().Next().Next().Bitmap.GetPixel(5, 5).ToArgb());
                Assert.Equal(2, image.Index);
                Assert.Equal(colors[1].ToArgb(), image.Previous().Bitmap.GetPixel(5, 5).ToArgb());
                // A TIFF carries no text, so there is no text layer.
                Assert.Null(image.TextLayer);
            }
        }

        /// <summary>
        /// Two text pages, a page holding only an image (a blue square away from the page's corner) and a page
        /// of two lines, the first short and indented.
        /// </summary>
        private string MakePdf()
        {
            var builder = new PdfDocumentBuilder();
            var font = builder.AddStandard14Font(Standard14Font.Helvetica);
            // A single 20-point run at (30, 150); the asserts below measure it in points from the
            // top-left.
            builder.AddPage(300, 200).AddText("Ola mundo bonito", 20, new PdfPoint(30, 150), font);
            string line = "Segunda pagina com uma linha de palavras";
            var second = builder.AddPage(300, 200);
            second.AddText(line, 12, new PdfPoint(50, 40), font);
            // The builder shows each word in a run of its own; this line is shown in one, as many producers write it.
            second.CurrentStream.Operations.RemoveAll(o => o is ShowText);
            second.CurrentStream.Operations.Insert(second.CurrentStream.Operations.Count - 1, new ShowText(line));
            byte[] png;
            using (var blue = Filled(40, 40, Color.Blue))
            using (var ms = new MemoryStream()) { blue.Save(ms, ImageFormat.Png); png = ms.ToArray(); }
            // The page centre (150, 100) lies outside this square, so blue at the bitmap's centre
            // below shows the bitmap does not span the whole page.
            builder.AddPage(300, 200).AddPng(png, new PdfRectangle(100, 50, 140, 90));
            var fourth = builder.AddPage(300, 200);
            // The short first line starts at x 100, and the long one at x 30, 30 points lower.
            fourth.AddText("Titulo", 12, new PdfPoint(100, 150), font);
            fourth.AddText("Uma linha bem mais longa que o titulo", 12, new PdfPoint(30, 120), font);
            string path = Path.Combine(dir, "doc.pdf");
            File.WriteAllBytes(path, builder.Build());
            return path;
        }

        /// <summary>A page holding only an 8x8 blue image stored without any filter, written by hand.</summary>
        private string MakeRawImagePdf()
        {
            // Object n is at index n - 1: catalog, page tree, page, image and content stream.
            var objects = new[] {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 300 200] /Resources << /XObject << /Im1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /XObject /Subtype /Image /Width 8 /Height 8 /ColorSpace /DeviceRGB /BitsPerComponent 8 /Length 192 >>\nstream\n"
                    + string.Concat(Enumerable.Repeat("\0\0\u00ff", 64)) + "\nendstream",
                "<< /Length 31 >>\nstream\nq 40 0 0 40 100 50 cm /Im1 Do Q\nendstream" };
            var pdf = new System.Text.StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                // Character offsets stand for byte offsets in the xref table, which holds only
                // because the encoding below writes one byte per character.
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            // Six entries: the free entry for object 0 plus the five objects, each line being the
            // 20 bytes the xref format expects.
            pdf.Append("xref\n0 6\n0000000000 65535 f \n");
            offsets.ForEach(o => pdf.Append(o.ToString("D10")).Append(" 00000 n \n"));
            pdf.Append("trailer\n<< /Size 6 /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            string path = Path.Combine(dir, "raw.pdf");
            File.WriteAllBytes(path, System.Text.Encoding.GetEncoding(28591).GetBytes(pdf.ToString()));
            return path;
        }

        [Fact]
        public void OpensPdfPagesThroughTextLayerRenderingAndImages()
        {
            string path = MakePdf();
            using (var image = new ZtImage(path))
            {
                Assert.Equal(4, image.Pages);
                var page = image.TextLayer;
                Assert.Equal("Ola mundo bonito", page.Text.Trim());
                var words = page.Areas.Single().Paragraphes.Single().Lines.Single().Words;
                Assert.Equal(new[] { "Ola", "mundo", "bonito" }, words.Select(w => w.Text));
                // Boxes are in points from the top-left corner: the baseline at y 150 lies 50 below the top.
                Assert.InRange(words[0].Location.Left, 29, 31);
                Assert.InRange(words[0].Location.Bottom, 49, 51);
                // Top lies above Bottom because y grows downward, and words on one line don't
                // overlap.
                Assert.True(words[0].Location.Top < words[0].Location.Bottom);
                Assert.True(words[0].Location.Right <= words[1].Location.Left);

                // A page with text is rendered at 300 dpi: 300 x 200 points give 1250 x 833 pixels.
                var bitmap = image.Bitmap;
                Assert.InRange(bitmap.Width, 1249, 1251);
                Assert.InRange(bitmap.Height, 833, 834);
                // At 300/72 pixels per point, x 30 is pixel 125 and the baseline is about 208
                // pixels down, so row 180 crosses the 20-point glyphs.
                Assert.True(Enumerable.Range(125, 600).Any(x => bitmap.GetPixel(x, 180).R < 100), "text is drawn");

                Assert.Equal("Segunda pagina com uma linha de palavras", image.Next().TextLayer.Text.Trim());
                // On a line of several words each word's box lies on that word as the PDF places it.
                words = image.TextLayer.Areas.Single().Paragraphes.Single().Lines.Single().Words;
                using (var pdf = UglyToad.PdfPig.PdfDocument.Open(path))
                {
                    // PdfPig's own word split of page 2 is the reference; the importer must give
                    // the same words in the same order from the single run.
                    var placed = pdf.GetPage(2).GetWords().ToList();
                    Assert.Equal(placed.Select(p => p.Text), words.Select(w => w.Text));
                    for (int i = 0; i < words.Count; i++)
                        Assert.InRange((words[i].Location.Left + words[i].Location.Right) / 2, placed[i].BoundingBox.Left, placed[i].BoundingBox.Right);
                }

                // A page without text gives its images, drawn as they are placed.
                var scan = image.Next().Bitmap;
                Assert.Equal(Color.Blue.ToArgb(), scan.GetPixel(scan.Width / 2, scan.Height / 2).ToArgb());
                Assert.Equal(string.Empty, image.TextLayer.Text.Trim());

                // A paragraph's box holds all its lines: the top of the first, the left, right and bottom of the second.
                var paragraph = image.Next().TextLayer.Areas.Single().Paragraphes.Single();
                Assert.Equal(2, paragraph.Lines.Count);
                Assert.Equal(new[] { paragraph.Lines.Min(l => l.Location.Top), paragraph.Lines.Max(l => l.Location.Right),
                    paragraph.Lines.Max(l => l.Location.Bottom), paragraph.Lines.Min(l => l.Location.Left) },
                    new[] { paragraph.Location.Top, paragraph.Location.Right, paragraph.Location.Bottom, paragraph.Location.Left });
            }

            // An image stored without any filter is drawn as well.
            using (var image = new ZtImage(MakeRawImagePdf()))
            {
                var scan = image.Bitmap;
                // The raw 0, 0, 255 bytes must come out exactly as Color.Blue.
                Assert.Equal(Color.Blue.ToArgb(), scan.GetPixel(scan.Width / 2, scan.Height / 2).ToArgb());
            }

            // A PDF whose every page has text gives an empty TIFF stream.
            var builder = new PdfDocumentBuilder();
            builder.AddPage(300, 200).AddText("Somente texto", 12, new PdfPoint(30, 150), builder.AddStandard14Font(Standard14Font.Helvetica));
            string text = Path.Combine(dir, "text.pdf");
            File.WriteAllBytes(text, builder.Build());
            using (var importer = new global::ZenmeTia.Handlers.PdfImporter(text))
                Assert.Equal(0, importer.ImageStream.Length);
        }

        /// <summary>A 60x40 bitmap: dark gray left half with a red square, light gray right half, one white speck.</summary>
        private static Bitmap Sample()
        {
            // Grays of 60 and 200 keep the checked results within 0..255: for example, 60 inverted
            // is 195, and 60 + 50 is 110.
            var b = Filled(60, 40, Color.FromArgb(200, 200, 200));
            using (var g = Graphics.FromImage(b))
            {
                g.FillRectangle(new SolidBrush(Color.FromArgb(60, 60, 60)), 0, 0, 30, 40);
                g.FillRectangle(Brushes.Red, 5, 5, 10, 10);
            }
            // The speck lies inside the dark half, ten pixels from its edge, for the smoothing and
            // dilation checks.
            b.SetPixel(20, 30, Color.White);
            return b;
        }

        /// <summary>
        /// A plain mean of the three channels, not a weighted luminance; 0 and 255 mean pure black
        /// and pure white.
        /// </summary>
        private static double Luma(Color c) { return (c.R + c.G + c.B) / 3.0; }

        /// <summary>Vertical centre of the dark pixels in a column band: equal at both ends when a line is level.</summary>
        private static double DarkCentre(Bitmap b, int x0, int x1)
        {
            var ys = new List<int>();
            for (int x = x0; x < x1; x++)
                for (int y = 0; y < b.Height; y++)
                    if (Luma(b.GetPixel(x, y)) < 100) ys.Add(y);
            // Average throws when no pixel in the band is darker than 100, so a band that misses
            // the lines fails the test with an exception.
            return ys.Average();
        }

        [Theory]
        [InlineData("InvertColors", 0, 0, 0, 0)]
        [InlineData("Brightness", 50, 0, 0, 0)]
        [InlineData("Light", -40, 0, 0, 0)]
        [InlineData("Contrast", 50, 0, 0, 0)]
        [InlineData("Grayscale", 0, 2125, 7154, 721)]
        [InlineData("BlackAndWhite", 0, 0, 0, 0)]
        [InlineData("InterativeThreshold", 128, 0, 0, 0)]
        [InlineData("BradleyLocalThresholding", 0, 0, 0, 0)]
        [InlineData("Sepia", 0, 0, 0, 0)]
        [InlineData("Hue", 120, 0, 0, 0)]
        [InlineData("Saturation", 0, 0, 0, 0)]
        [InlineData("ColorFiltering", 0, 100, 100, 100)]
        [InlineData("Warmth", 40, 0, 0, 0)]
        [InlineData("Median", 0, 0, 0, 0)]
        [InlineData("ConservativeSmoothing", 0, 0, 0, 0)]
        [InlineData("Dilatation", 0, 0, 0, 0)]
        [InlineData("Sharpen", 0, 0, 0, 0)]
        [InlineData("GaussianSharpen", 0, 0, 0, 0)]
        [InlineData("HistogramEqualization", 0, 0, 0, 0)]
        [InlineData("Rotate", 90, 0, 0, 0)]
        [InlineData("RotateBicubic", 30, 0, 0, 0)]
        [InlineData("Resolution", 300, 0, 0, 0)]
        [InlineData("Quality", 5, 0, 0, 0)]
        [InlineData("Compression", 5, 0, 0, 0)]
        [InlineData("CarneBrirevel", 0, 0, 0, 0)]
        [InlineData("SuperResolution", 0, 0, 0, 0)]
        [InlineData("MultiFiltro", 0, 0, 0, 0)]
        [InlineData("MultiFiltro_DoisFiltros", 0, 0, 0, 0)]
        [InlineData("MultiFiltro_TresFiltros", 0, 0, 0, 0)]
        [InlineData("MultiFiltro_SeisFiltros", 0, 0, 0, 0)]
        [InlineData("Deskewing", 0, 0, 0, 0)]
        [InlineData("Deskewing2_Grayscale", 0, 0, 0, 0)]
        public void FilterBuiltByNameChangesPixelsAsItsNameSays(string name, int intensity, int r, int g, int b)
        {
            // The assert checks that the name maps to a class of the same name.
            var filter = IFilter.build(name, intensity, r, g, b);
            Assert.Equal(name, filter.GetType().Name);

            if (name.StartsWith("Deskewing"))
            {
                // Thick lines tilted by 5 degrees come out level, in colour and as the 8bpp a threshold gives.
                var tilted = Filled(400, 300, Color.White);
                // 300 dpi, so the Deskewing check below can also see that the resolution is kept.
                tilted.SetResolution(300, 300);
                using (var gr = Graphics.FromImage(tilted))
                {
                    gr.TranslateTransform(200, 150);
                    gr.RotateTransform(-5);
                    // Seven bars, 6 pixels thick, 30 apart and 300 long, centred on the page
                    // before the 5-degree turn.
                    for (int i = -3; i <= 3; i++) gr.FillRectangle(Brushes.Black, -150, i * 30, 300, 6);
                }
                // The same page is tried as drawn and as 8bpp indexed, converted by the filter's
                // own SetPixelFormat.
                foreach (var page in new[] { tilted, filter.SetPixelFormat(tilted, PixelFormat.Format8bppIndexed) })
                {
                    var format = page.PixelFormat;
                    var level = filter.Apply(page);
                    int c = level.Width / 2;
                    // The bands are about 220 pixels apart, so a 5-degree tilt would separate
                    // their dark centres by about 220 × tan 5° ≈ 19 pixels; level lines must agree
                    // within 2.5.
                    Assert.InRange(DarkCentre(level, c - 120, c - 100) - DarkCentre(level, c + 100, c + 120), -2.5, 2.5);
                    // Deskewing2_Grayscale is checked only for levelness.
                    if (name != "Deskewing") continue;
                    // Deskewing keeps the page's size and format, and the content its scale: the middle line stays 300 long.
                    Assert.Equal(new Size(400, 300), level.Size);
                    Assert.Equal(format, level.PixelFormat);
                    Assert.Equal(300, level.VerticalResolution);
                    // Rows 140 to 165 hold the middle bar, drawn at i = 0 around y 150.
                    var xs = (from x in Enumerable.Range(0, 400) from y in Enumerable.Range(140, 26)
                              where Luma(level.GetPixel(x, y)) < 100 select x).ToList();
                    // After the turn back, the middle bar must still span 300 pixels, give or take
                    // 4.
                    Assert.InRange(xs.Max() - xs.Min(), 296, 304);
                }
                return;
            }

            var src = Sample();
            // 150 dpi gives the Resolution and Compression cases a known starting resolution.
            src.SetResolution(150, 150);
            var dark = src.GetPixel(25, 20); var light = src.GetPixel(45, 20); var red = src.GetPixel(8, 8);
            // Applied to a clone, so src keeps its pixels for the Grayscale case's conversion.
            var res = filter.Apply((Bitmap)src.Clone());
            Func<int, int, Color> px = (x, y) => res.GetPixel(x, y);
            switch (name)
            {
                // 255 - 60 = 195 on each channel.
                case "InvertColors": Assert.Equal(Color.FromArgb(195, 195, 195).ToArgb(), px(25, 20).ToArgb()); break;
                // 60 + 50 = 110 on each channel.
                case "Brightness": Assert.Equal(Color.FromArgb(110, 110, 110).ToArgb(), px(25, 20).ToArgb()); break;
                case "Light": Assert.True(Luma(px(45, 20)) < Luma(light) && Luma(px(25, 20)) < Luma(dark)); break;
                case "Contrast": Assert.True(Luma(px(25, 20)) < Luma(dark) && Luma(px(45, 20)) > Luma(light)); break;
                case "Grayscale":
                    // The red square turns into one even gray, darker than 100.
                    var gray = px(8, 8); Assert.True(gray.R == gray.G && gray.G == gray.B && gray.R > 0 && gray.R < 100);
                    // Converting gives the format asked for at the same resolution, so Grayscale then BlackAndWhite, a
                    // usual OCR chain, runs and gives black and white pixels.
                    var eight = filter.SetPixelFormat(src, PixelFormat.Format8bppIndexed);
                    Assert.Equal(PixelFormat.Format8bppIndexed, eight.PixelFormat); Assert.Equal(150, eight.VerticalResolution);
                    // px reads res each time it is called, so after this reassignment the next
                    // asserts see the thresholded page.
                    res = IFilter.build("BlackAndWhite").Apply(res);
                    Assert.Equal(0, Luma(px(25, 20))); Assert.Equal(255, Luma(px(45, 20)));
                    break;
                case "BlackAndWhite":
                case "InterativeThreshold":
                case "BradleyLocalThresholding":
                    // The 60 gray half goes to black and the 200 gray half to white.
                    Assert.Equal(0, Luma(px(25, 20)));
                    Assert.Equal(255, Luma(px(45, 20)));
                    break;
                case "Sepia": var s = px(45, 20); Assert.True(s.R > s.G && s.G > s.B); break;
                // Shifted by 120, pure red comes out green.
                case "Hue": var h = px(8, 8); Assert.True(h.G > 200 && h.R < 50 && h.B < 50); break;
                case "Saturation": var d = px(8, 8); Assert.True(d.R == d.G && d.G == d.B); break;
                // With 100 on each channel, the 60 gray half is left as it is and the 200 gray
                // half turns white.
                case "ColorFiltering": Assert.Equal(dark.ToArgb(), px(25, 20).ToArgb()); Assert.Equal(Color.White.ToArgb(), px(45, 20).ToArgb()); break;
                case "Warmth": var w = px(45, 20); Assert.True(w.R > w.B + 20); break;
                case "Median":
                // The speck at (20, 30) has only dark neighbours, so smoothing replaces it with
                // the dark gray.
                case "ConservativeSmoothing": Assert.Equal(dark.ToArgb(), px(20, 30).ToArgb()); break;
                // Light spreads by one pixel: into (21, 30) beside the speck, and into (29, 20),
                // the last dark column before the light half at x 30.
                case "Dilatation": Assert.True(Luma(px(21, 30)) > Luma(dark) + 100 && Luma(px(29, 20)) > Luma(dark) + 100); break;
                case "Sharpen":
                // Across the edge between columns 29 and 30, the dark side gets darker and the
                // light side lighter.
                case "GaussianSharpen": Assert.True(Luma(px(29, 20)) < Luma(dark) && Luma(px(30, 20)) > Luma(light)); break;
                case "HistogramEqualization": Assert.True(Luma(px(45, 20)) > Luma(light) && Luma(px(25, 20)) > Luma(dark) + 40); break;
                // Turned 90 degrees clockwise, (x, y) goes to (39 - y, x), so red at (8, 8) lands
                // on (31, 8) and 60x40 becomes 40x60.
                case "Rotate": Assert.Equal(new Size(40, 60), res.Size); Assert.Equal(red.ToArgb(), px(31, 8).ToArgb()); break;
                case "RotateBicubic": Assert.True(res.Width > 60 && res.Height > 40); Assert.Equal(PixelFormat.Format8bppIndexed, res.PixelFormat); break;
                // Going from 150 to 300 dpi doubles each side: 60x40 becomes 120x80.
                case "Resolution": Assert.Equal(new Size(120, 80), res.Size); Assert.Equal(300, res.VerticalResolution); break;
                // Same size, but the pixels change, so the square's corner no longer holds the
                // exact red.
                case "Quality": Assert.Equal(src.Size, res.Size); Assert.NotEqual(red.ToArgb(), px(5, 5).ToArgb()); break;
                // Quality 5 on a 150 dpi page works out 100 dpi, two thirds of the size.
                case "Compression": Assert.Equal(100, res.VerticalResolution); Assert.Equal(new Size(40, 26), res.Size); break;
                case "CarneBrirevel": Assert.Equal(new Size(30, 8), res.Size); Assert.Equal(light.ToArgb(), px(10, 4).ToArgb()); break;
                case "SuperResolution": Assert.Equal(dark.ToArgb(), px(25, 20).ToArgb()); break;
                default:
                    // The stacking filters put the page and one band per variant below each other.
                    int bands = name == "MultiFiltro" ? 9 : name.Contains("Dois") ? 3 : name.Contains("Tres") ? 4 : 7;
                    Assert.Equal(new Size(60, 40 * bands), res.Size);
                    // The top band is the page itself, so the red square keeps its colour at (8,
                    // 8).
                    Assert.Equal(red.ToArgb(), px(8, 8).ToArgb());
                    break;
            }
        }

        [Fact]
        public void FilterChainSavedAndLoadedBackKeepsEveryFilter()
        {
            var chain = new Filters();
            // MultiFiltro and SuperResolution carry no settings; the last two filters check that
            // intensity and colour values survive the round trip.
            chain.List.Add(IFilter.build("MultiFiltro"));
            chain.List.Add(IFilter.build("SuperResolution"));
            chain.List.Add(IFilter.build("Brightness", 20));
            chain.List.Add(IFilter.build("ColorFiltering", 0, 10, 20, 30));
            var doc = new XmlDocument();
            // A round trip through an XmlNode of doc, without writing a file.
            var back = new Filters(chain.ToNode(doc)).List;
            Assert.Equal(chain.List.Select(f => f.GetType()), back.Select(f => f.GetType()));
            Assert.Equal(20, back[2].Intensity);
            Assert.Equal(new[] { 10, 20, 30 }, new[] { back[3].Red, back[3].Green, back[3].Blue });

            // A profile file keeps its chain and regions the same way.
            string path = Path.Combine(dir, "profile.xml");
            // Location takes top, right, bottom and left, in the order the read-back below uses.
            var regions = new List<Location> { new Location(10.0, 50.0, 60.0, 0.0) };
            new Profile(chain.List, regions).Save(path);
            // Loaded from the file just saved, not from the objects in memory.
            var loaded = new Profile(path);
            Assert.Equal(chain.List.Select(f => f.GetType()), loaded.Filters.Select(f => f.GetType()));
            Assert.Equal(new[] { 10.0, 50.0, 60.0, 0.0 },
                new[] { loaded.Regions[0].Top, loaded.Regions[0].Right, loaded.Regions[0].Bottom, loaded.Regions[0].Left });
        }

        [Fact]
        public void ProfileApplyGivesTheCropsOfItsRegions()
        {
            var profile = new Profile();
            profile.Set(IFilter.build("Brightness", 10));
            profile.Set(IFilter.build("InvertColors"));
            // Setting a filter whose type is already present doesn't grow the list, so the count
            // stays at 2, not 3.
            profile.Set(IFilter.build("InvertColors"));
            Assert.Equal(2, profile.Filters.Count);
            // Regions are percentages of the page: this one is the top-left quarter, 30x20 of the
            // 60x40 sample.
            profile.Regions.Add(new Location(0.0, 50.0, 50.0, 0.0));
            profile.Regions.Add(new Location(50.0, 100.0, 100.0, 50.0));

            var crops = profile.Apply(Sample());
            Assert.Equal(new[] { new Size(30, 20), new Size(30, 20) }, crops.Select(c => c.Size));
            // Filters run in the order they were set: dark 60 + 10 = 70, inverted to 185;
            // inverting first would give 205.
            Assert.Equal(Color.FromArgb(185, 185, 185).ToArgb(), crops[0].GetPixel(25, 18).ToArgb());
            // Pixel (10, 10) of the second crop is page pixel (40, 30) in the light half: 200 + 10
            // = 210, inverted to 45.
            Assert.Equal(Color.FromArgb(45, 45, 45).ToArgb(), crops[1].GetPixel(10, 10).ToArgb());

            // With no regions, Apply gives back one bitmap.
            Assert.Single(new Profile().Apply(Sample()));

            // Regions cut the page the filters turned: a sideways 900x700 page stands up as 700x900.
            var sideways = (Bitmap)TextPage().Clone();
            sideways.RotateFlip(RotateFlipType.Rotate90FlipNone);
            // AutoRotate stands the 900x700 page up before the regions are cut, so each quarter is
            // 350x450 of 700x900.
            crops = new Profile(new List<IFilter> { IFilter.build("AutoRotate") }, profile.Regions).Apply(sideways);
            Assert.Equal(new[] { new Size(350, 450), new Size(350, 450) }, crops.Select(c => c.Size));

            // The filtered page is released once its crops are cut.
            var kept = new Kept();
            Assert.Equal(2, new Profile(new List<IFilter> { kept }, profile.Regions).Apply(Sample()).Count);
            // Width on a disposed Bitmap throws ArgumentException, which shows Apply disposed the
            // filtered page after cutting its crops.
            Assert.Throws<ArgumentException>(() => kept.Last.Width);
        }

        /// <summary>A filter that keeps the bitmap it hands on.</summary>
        private class Kept : IFilter
        {
            public Bitmap Last;
            /// <summary>
            /// Hands back the very bitmap it received, so Last is the page Apply goes on to cut.
            /// </summary>
            public override Bitmap Apply(Bitmap bitmap) { return Last = bitmap; }
        }

        [Theory]
        [InlineData(RotateFlipType.Rotate90FlipNone)]
        [InlineData(RotateFlipType.RotateNoneFlipNone)]
        public void AutoRotateTurnsAPageLyingAt90DegreesAndLeavesAnUprightOne(RotateFlipType lies)
        {
            var upright = TextPage();
            // A clone, so upright keeps its original size for the comparison.
            var page = (Bitmap)upright.Clone();
            page.RotateFlip(lies);

            // In the RotateNoneFlipNone case the page is already upright and must come back at the
            // same size.
            var turned = IFilter.build("AutoRotate").Apply(page);

            Assert.Equal(upright.Size, turned.Size);
            // The first line of text is at the top-left, as on the upright page.
            Assert.True(Enumerable.Range(30, 300).Count(x => Luma(turned.GetPixel(x, 60)) < 100) > 20);
        }
    }
}
