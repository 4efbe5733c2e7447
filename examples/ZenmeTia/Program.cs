// ZenmeTia example: opens an image or PDF, runs a profile on one page and writes the crops as PNG files.
// Run from the build output (AutoRotate reads ./tessdata there):
//   cd examples/ZenmeTia/bin/Debug/net48 && mono ZenmeTiaExample.exe [file] [page] [profile.xml] [outdir]
// Without a file it draws a sample page (sample.png) and uses that.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using ZenmeTia.Profiling;

namespace ZenmeTiaExample
{
    static class Program
    {
        static int Main(string[] args)
        {
            string file = args.Length > 0 ? args[0] : SamplePage();
            int page = args.Length > 1 ? int.Parse(args[1]) : 1;
            string profilePath = args.Length > 2 ? args[2] : "sample-profile.xml";
            string outDir = args.Length > 3 ? args[3] : "crops";
            Directory.CreateDirectory(outDir);

            using (var image = new ZenmeTia.Image(Path.GetFullPath(file)))
            using (var profile = new Profile(profilePath))
            {
                image.Index = page - 1;
                Console.WriteLine("{0}: page {1} of {2}", file, page, image.Pages);
                var text = image.TextLayer;
                if (text != null) Console.WriteLine("text layer: " + text.Text.Trim());

                var crops = profile.Apply(image.Bitmap);
                for (int i = 0; i < crops.Count; i++)
                {
                    string name = Path.Combine(outDir, string.Format("crop{0}.png", i + 1));
                    crops[i].Save(name, ImageFormat.Png);
                    Console.WriteLine("{0} {1}x{2}", name, crops[i].Width, crops[i].Height);
                }
            }
            return 0;
        }

        /// <summary>Draws a small page with a title and a few text lines.</summary>
        static string SamplePage()
        {
            using (var b = new Bitmap(600, 400))
            using (var g = Graphics.FromImage(b))
            using (var title = new Font(FontFamily.GenericSansSerif, 28, FontStyle.Bold))
            using (var body = new Font(FontFamily.GenericSerif, 16))
            {
                g.Clear(Color.White);
                g.DrawString("NOTA FISCAL 1234", title, Brushes.Black, 20, 20);
                for (int i = 0; i < 6; i++)
                    g.DrawString("Item " + (i + 1) + ": servico prestado em dezembro", body, Brushes.DarkBlue, 20, 130 + i * 40);
                b.Save("sample.png", ImageFormat.Png);
            }
            return "sample.png";
        }
    }
}
