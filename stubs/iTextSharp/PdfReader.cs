// Stand-in for iTextSharp 5's Rectangle, PdfReader, PdfObject and PdfName (iTextSharp.text, iTextSharp.text.pdf):
// only the members ZenmeTia calls. PdfReader opens the file with PdfPig.
using System;
using System.Collections.Generic;
using UglyToad.PdfPig.Tokens;

namespace iTextSharp.text
{
    /// <summary>A rectangle given by its lower-left and upper-right corners (PDF coordinates, y up).</summary>
    public class Rectangle
    {
        public float Left { get; }
        public float Bottom { get; }
        public float Right { get; }
        public float Top { get; }
        public float Width { get { return Right - Left; } }
        public float Height { get { return Top - Bottom; } }

        public Rectangle(float llx, float lly, float urx, float ury)
        {
            Left = Math.Min(llx, urx); Right = Math.Max(llx, urx);
            Bottom = Math.Min(lly, ury); Top = Math.Max(lly, ury);
        }
    }
}

namespace iTextSharp.text.pdf
{
    public class PdfReader : IDisposable
    {
        internal UglyToad.PdfPig.PdfDocument Document { get; private set; }

        public PdfReader(string filename)
        {
            Document = UglyToad.PdfPig.PdfDocument.Open(filename);
        }

        public int NumberOfPages { get { return Document.NumberOfPages; } }

        /// <summary>The page's media box; pages are numbered from 1.</summary>
        public Rectangle GetPageSize(int index)
        {
            var box = Document.GetPage(index).MediaBox.Bounds;
            return new Rectangle((float)box.Left, (float)box.Bottom, (float)box.Right, (float)box.Top);
        }

        public void Close() { Dispose(); }

        public void Dispose()
        {
            Document?.Dispose();
            Document = null;
        }
    }

    /// <summary>A PDF value read from a dictionary; names are PdfName, other kinds stay plain PdfObject.</summary>
    public class PdfObject
    {
    }

    /// <summary>A PDF name. Names are interned, so the same name is always the same instance (== holds).</summary>
    public class PdfName : PdfObject
    {
        private static readonly Dictionary<string, PdfName> names = new Dictionary<string, PdfName>();
        public static readonly PdfName FILTER = Of("Filter");
        public static readonly PdfName DCTDECODE = Of("DCTDecode");
        public static readonly PdfName JPXDECODE = Of("JPXDecode");
        public static readonly PdfName FLATEDECODE = Of("FlateDecode");
        public static readonly PdfName LZWDECODE = Of("LZWDecode");

        public string Name { get; }
        private PdfName(string name) { Name = name; }

        internal static PdfName Of(string name)
        {
            lock (names)
            {
                PdfName n;
                if (!names.TryGetValue(name, out n)) names[name] = n = new PdfName(name);
                return n;
            }
        }

        internal static PdfObject From(IToken token)
        {
            if (token == null) return null;
            var name = token as NameToken;
            return name != null ? Of(name.Data) : new PdfObject();
        }

        public override string ToString() { return "/" + Name; }
    }
}
