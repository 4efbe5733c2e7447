// Stand-in for iTextSharp 5's content parser (iTextSharp.text.pdf.parser): PdfReaderContentParser, PdfTextExtractor,
// IRenderListener, ITextExtractionStrategy, LocationTextExtractionStrategy, TextRenderInfo, ImageRenderInfo,
// PdfImageObject, LineSegment, Vector and Matrix - only the members ZenmeTia calls. The page's letters and images
// come from PdfPig; letters printed by one show-text operation are handed on as one text chunk.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Tokens;

namespace iTextSharp.text.pdf.parser
{
    public interface IRenderListener
    {
        void BeginTextBlock();
        void RenderText(TextRenderInfo renderInfo);
        void EndTextBlock();
        void RenderImage(ImageRenderInfo renderInfo);
    }

    public interface ITextExtractionStrategy : IRenderListener
    {
        string GetResultantText();
    }

    public class PdfReaderContentParser
    {
        private readonly PdfReader reader;
        public PdfReaderContentParser(PdfReader reader) { this.reader = reader; }

        /// <summary>Feeds the page's text chunks (in drawing order) and then its images to the listener.</summary>
        public E ProcessContent<E>(int pageNumber, E listener) where E : IRenderListener
        {
            var page = reader.Document.GetPage(pageNumber);
            listener.BeginTextBlock();
            var chunk = new List<Letter>();
            foreach (var letter in page.Letters)
            {
                if (chunk.Count > 0 && (letter.TextSequence != chunk[0].TextSequence
                                        || Math.Abs(letter.StartBaseLine.Y - chunk[0].StartBaseLine.Y) > 0.01))
                {
                    listener.RenderText(new TextRenderInfo(chunk));
                    chunk = new List<Letter>();
                }
                chunk.Add(letter);
            }
            if (chunk.Count > 0) listener.RenderText(new TextRenderInfo(chunk));
            listener.EndTextBlock();
            foreach (var image in page.GetImages()) listener.RenderImage(new ImageRenderInfo(image));
            return listener;
        }
    }

    public static class PdfTextExtractor
    {
        public static string GetTextFromPage(PdfReader reader, int pageNumber)
        {
            return GetTextFromPage(reader, pageNumber, new LocationTextExtractionStrategy());
        }

        public static string GetTextFromPage(PdfReader reader, int pageNumber, ITextExtractionStrategy strategy)
        {
            return new PdfReaderContentParser(reader).ProcessContent(pageNumber, strategy).GetResultantText();
        }
    }

    /// <summary>Collects chunks and returns them as lines from the top of the page down, left to right within a line.</summary>
    public class LocationTextExtractionStrategy : ITextExtractionStrategy
    {
        private readonly List<TextRenderInfo> chunks = new List<TextRenderInfo>();

        public virtual void BeginTextBlock() { }
        public virtual void EndTextBlock() { }
        public virtual void RenderImage(ImageRenderInfo renderInfo) { }
        public virtual void RenderText(TextRenderInfo renderInfo) { chunks.Add(renderInfo); }

        public virtual string GetResultantText()
        {
            var sb = new StringBuilder();
            foreach (var line in chunks.GroupBy(c => (int)Math.Round(c.GetBaseline().GetStartPoint()[Vector.I2])).OrderByDescending(g => g.Key))
            {
                TextRenderInfo last = null;
                foreach (var c in line.OrderBy(c => c.GetBaseline().GetStartPoint()[Vector.I1]))
                {
                    float gap = last == null ? 0 : c.GetBaseline().GetStartPoint()[Vector.I1] - last.GetBaseline().GetEndPoint()[Vector.I1];
                    if (last != null && gap > c.GetSingleSpaceWidth() / 2 && !c.GetText().StartsWith(" ") && !last.GetText().EndsWith(" "))
                        sb.Append(' ');
                    sb.Append(c.GetText());
                    last = c;
                }
                sb.Append('\n');
            }
            return sb.ToString().TrimEnd('\n');
        }
    }

    /// <summary>
    /// One text chunk in page space. Ascent and descent lines lie 0.75 and 0.25 of the point size above and below
    /// the baseline (the font's own metrics are not read).
    /// </summary>
    public class TextRenderInfo
    {
        private readonly IReadOnlyList<Letter> letters;
        public TextRenderInfo(IReadOnlyList<Letter> letters) { this.letters = letters; }

        private double Size { get { return letters.Max(l => l.PointSize); } }

        private LineSegment Line(double shift)
        {
            var a = letters[0].StartBaseLine;
            var b = letters[letters.Count - 1].EndBaseLine;
            return new LineSegment(new Vector((float)a.X, (float)(a.Y + shift), 1), new Vector((float)b.X, (float)(b.Y + shift), 1));
        }

        public LineSegment GetBaseline() { return Line(0); }
        public LineSegment GetAscentLine() { return Line(0.75 * Size); }
        public LineSegment GetDescentLine() { return Line(-0.25 * Size); }
        public string GetText() { return string.Concat(letters.Select(l => l.Value)); }

        public IList<TextRenderInfo> GetCharacterRenderInfos()
        {
            return letters.Select(l => new TextRenderInfo(new[] { l })).ToList<TextRenderInfo>();
        }

        /// <summary>Width of a space: a space letter's own width when the chunk has one, else a quarter of the size.</summary>
        public float GetSingleSpaceWidth()
        {
            var space = letters.FirstOrDefault(l => l.Value == " " && l.Width > 0);
            return (float)(space != null ? space.Width : 0.25 * Size);
        }
    }

    public class ImageRenderInfo
    {
        private readonly IPdfImage image;
        public ImageRenderInfo(IPdfImage image) { this.image = image; }
        public PdfImageObject GetImage() { return new PdfImageObject(image); }

        /// <summary>Image space (the unit square) to page space: [width 0 0 height x y].</summary>
        public Matrix GetImageCTM()
        {
            var b = image.Bounds;
            return new Matrix((float)b.Width, 0, 0, (float)b.Height, (float)b.Left, (float)b.Bottom);
        }
    }

    public class PdfImageObject
    {
        public class ImageBytesType
        {
            public static readonly ImageBytesType PNG = new ImageBytesType("png");
            public static readonly ImageBytesType JPG = new ImageBytesType("jpg");
            public static readonly ImageBytesType JP2 = new ImageBytesType("jp2");
            public static readonly ImageBytesType CCITT = new ImageBytesType("tif");
            public static readonly ImageBytesType JBIG2 = new ImageBytesType("jbig2");
            public string FileExtension { get; }
            private ImageBytesType(string ext) { FileExtension = ext; }
        }

        private readonly IPdfImage image;
        public PdfImageObject(IPdfImage image) { this.image = image; }

        /// <summary>An entry of the image's dictionary, or null when it is absent.</summary>
        public PdfObject Get(PdfName key)
        {
            IToken token;
            return image.ImageDictionary.TryGet(NameToken.Create(key.Name), out token) ? PdfName.From(token) : null;
        }

        /// <summary>Decodes the image: JPEG data as it is stored, anything else through PdfPig's PNG conversion.</summary>
        public System.Drawing.Image GetDrawingImage()
        {
            byte[] bytes = null;
            if (Get(PdfName.FILTER) == PdfName.DCTDECODE) bytes = image.RawMemory.ToArray();
            else if (!image.TryGetPng(out bytes)) throw new NotSupportedException("This image's encoding cannot be decoded.");
            using (var ms = new MemoryStream(bytes))
            using (var decoded = System.Drawing.Image.FromStream(ms))
                return new Bitmap(decoded);
        }
    }

    public class LineSegment
    {
        private readonly Vector start, end;
        public LineSegment(Vector start, Vector end) { this.start = start; this.end = end; }
        public Vector GetStartPoint() { return start; }
        public Vector GetEndPoint() { return end; }
    }

    public class Vector
    {
        public const int I1 = 0, I2 = 1, I3 = 2;
        private readonly float[] v;
        public Vector(float x, float y, float z) { v = new[] { x, y, z }; }
        public float this[int index] { get { return v[index]; } }
        public Vector Subtract(Vector o) { return new Vector(v[0] - o[0], v[1] - o[1], v[2] - o[2]); }
        /// <summary>The cross product.</summary>
        public Vector Cross(Vector o)
        {
            return new Vector(v[1] * o[2] - v[2] * o[1], v[2] * o[0] - v[0] * o[2], v[0] * o[1] - v[1] * o[0]);
        }
        public float LengthSquared { get { return v[0] * v[0] + v[1] * v[1] + v[2] * v[2]; } }
        public float Length { get { return (float)Math.Sqrt(LengthSquared); } }
    }

    /// <summary>An affine 3x3 matrix [a b 0; c d 0; e f 1], read by index 0..8 row by row.</summary>
    public class Matrix
    {
        private readonly float[] m;
        public Matrix(float a, float b, float c, float d, float e, float f) { m = new[] { a, b, 0, c, d, 0, e, f, 1 }; }
        public float this[int index] { get { return m[index]; } }
    }
}
