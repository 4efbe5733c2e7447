using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using iTextSharp.text.pdf;
using iTextSharp.text.pdf.parser;
using PdfiumViewer;
using ZenmeTia.Handlers;
using ZenmeTia.Pdf.Text;
using BrireRex.Binder.OCR;
using Rectangle = System.Drawing.Rectangle;

namespace ZenmeTia.Pdf
{
    internal class Importer : IDisposable
    {
        private PdfReader reader;
        private string path;

        public Importer(string path)
        {
            this.path = path;
            // The reader stays open from construction until Dispose.
            reader = new PdfReader(this.path);
        }

        public int Pages
        {
            get { return reader.NumberOfPages; }
        }


        /// <summary>
        /// The index is a 1-based page number. Any failure, including a page with no images,
        /// returns null.
        /// </summary>
        public Bitmap ExtractBitmapFromPage(int index)
        {
            try
            {
                ImageRenderListener listener = null;
                // create a new parser
                PdfReaderContentParser parser = new PdfReaderContentParser(reader);
                // process the page using the listener
                parser.ProcessContent(index, listener = new ImageRenderListener());

                // Throwing here only routes execution to the catch block, which returns null.
                if (listener.Images.Count == 0)
                    throw new NullReferenceException();

                List<Rectangle> rects = new List<Rectangle>();
                for (int s = 0; s < listener.Images.Count(); s++)
                {
                    rects.Add(listener.Images[s].Rect);
                }

                //Min X e max 
                float minX = rects.Select(x => x.X).Min();
                float maxX = rects.Select(x => x.X + x.Width).Max();

                //Min Y e Max Height
                float minY = rects.Select(x => x.Y).Min();
                float maxHeight = rects.Select(x => x.Y + x.Height).Max();

                //Bitmap -> Definindo sua altura para o maior height.
                Bitmap union = new Bitmap((int)(maxX - minX), (int)(maxHeight - minY));
                // The 96 dpi GDI+ gives a new bitmap on Windows; libgdiplus without a display gives 0, which
                // SetResolution in Image.At rejects.
                union.SetResolution(96, 96);

                using (var gr = Graphics.FromImage(union))
                {
                    gr.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

                    for (int s = 0; s < listener.Images.Count(); s++)
                    {
                        // The PDF y axis points up, so each image is placed at union height minus
                        // its top edge, both measured from the union's corner (minX, minY). For
                        // example, a union height of 1000 from minY 0 with Y 100 and Height 200 draws at y 700.
                        var y = union.Height - ((int)Math.Floor((double)(rects[s].Y + rects[s].Height - minY)));
                        gr.DrawImage((Bitmap)listener.Images[s].Img, new Rectangle(rects[s].X - (int)minX, y, rects[s].Width, rects[s].Height));
                    }
                }

                listener = null;
                parser = null;
                return union;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The index is 0-based for Pdfium. The file is reopened on every call and rendered at 300
        /// dpi on both axes.
        /// </summary>
        public Bitmap GenerateBitmapFromPage(int index)
        {
            using (var document = PdfiumViewer.PdfDocument.Load(path))
            {
                return (Bitmap)document.Render(index, 300, 300, PdfRenderFlags.CorrectFromDpi);
            }
        }

        /// <summary>
        /// The index is 1-based. The page height is passed to the strategy so it can flip y
        /// coordinates.
        /// </summary>
        public Page ExtractTextFromPage(int index)
        {
            iTextSharp.text.Rectangle rect = reader.GetPageSize(index);

            Page page = new Page(index);
            FenrelorExtractionStrategy estrategy = new FenrelorExtractionStrategy(rect.Height);
            page.Text = PdfTextExtractor.GetTextFromPage(reader, index, estrategy);
            page.Areas.AddRange(estrategy.Content.Areas);
            
            return page;
        }

        public void Dispose()
        {
            // The reader is released first so the file handle is freed before collection.
            reader.Close();
            reader.Dispose();

            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
    }
}
