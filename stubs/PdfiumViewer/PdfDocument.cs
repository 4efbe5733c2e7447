// Stand-in for PdfiumViewer's PdfDocument and PdfRenderFlags: only the members ZenmeTia calls. Pages are rendered
// by poppler-utils' pdftoppm (Debian package poppler-utils) to a temporary PNG, which is read back into a Bitmap.
using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;

namespace PdfiumViewer
{
    /// <summary>
    /// Only Grayscale changes the output, passed to pdftoppm as -gray; Annotations and
    /// CorrectFromDpi are ignored, unlike PdfiumViewer.
    /// </summary>
    [Flags]
    public enum PdfRenderFlags
    {
        None = 0,
        Annotations = 1,
        Grayscale = 8,
        CorrectFromDpi = 0x1000
    }

    public class PdfDocument : IDisposable
    {
        private readonly string path;
        private PdfDocument(string path) { this.path = path; }

        public static PdfDocument Load(string path)
        {
            if (!File.Exists(path)) throw new FileNotFoundException("PDF not found", path);
            return new PdfDocument(path);
        }

        /// <summary>Renders the page (numbered from 0) at the given resolution.</summary>
        public Image Render(int page, float dpiX, float dpiY, PdfRenderFlags flags)
        {
            string dir = Path.Combine(Path.GetTempPath(), "pdfium-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                var inv = CultureInfo.InvariantCulture;
                var info = new ProcessStartInfo("pdftoppm", string.Format(inv,
                    "-png -singlefile -f {0} -l {0} -rx {1} -ry {2}{3} \"{4}\" \"{5}\"", page + 1, dpiX, dpiY,
                    (flags & PdfRenderFlags.Grayscale) != 0 ? " -gray" : "", path, Path.Combine(dir, "page")))
                { UseShellExecute = false, RedirectStandardError = true, CreateNoWindow = true };
                using (var p = Process.Start(info))
                {
                    string err = p.StandardError.ReadToEnd();
                    p.WaitForExit();
                    if (p.ExitCode != 0) throw new InvalidOperationException("pdftoppm failed: " + err);
                }
                using (var png = Image.FromFile(Path.Combine(dir, "page.png")))
                {
                    var bitmap = new Bitmap(png);
                    bitmap.SetResolution(dpiX, dpiY);
                    return bitmap;
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        public void Dispose() { }
    }
}
