/*
 * Collects the images that iTextSharp's content parser reports while walking a page. Each one is
 * decoded into a System.Drawing image and stored with a pixel-scaled rectangle under keys 0, 1, 2
 * ... in render order, while text and block callbacks do nothing. The listener owns what it
 * stores: Dispose disposes every image and empties the dictionary, so a caller that keeps an image
 * past disposal must clone it, as PdfImporter does.
 */
using System;
using System.Collections.Generic;

using iTextSharp.text.pdf;
using iTextSharp.text.pdf.parser;
using System.Drawing;
using BrireRex;

namespace ZenmeTia.Handlers
{
    public class ImageData
    {
        public Rectangle Rect;
        public System.Drawing.Image Img;
        public ImageData(System.Drawing.Image img, Rectangle rect)
        {
            Img = img;
            Rect = rect;
        }
    }
    public class ImageRenderListener : IRenderListener, IDisposable
    {
        private Dictionary<int, ImageData> images = new Dictionary<int, ImageData>();
        public Dictionary<int, ImageData> Images { get { return images; } }
        public void BeginTextBlock() { }
        public void Dispose()
        {
            foreach (var item in images)
            {
                item.Value.Img.Dispose();
            }
            images.Clear();
        }
        public void EndTextBlock() { }
        public void RenderImage(ImageRenderInfo renderInfo)
        {
            PdfImageObject pdfObj = renderInfo.GetImage();
            iTextSharp.text.pdf.parser.Matrix m = renderInfo.GetImageCTM();
            System.Drawing.Image img = pdfObj.GetDrawingImage();
            // x converts PDF units to image pixels: it is the pixel width divided by the matrix's
            // horizontal scale.
            float x = img.Width / m[0];
            // Translation and scale are both multiplied by x, so the width always equals img.Width
            // and Y keeps the PDF's bottom-up origin; a 1700-pixel image drawn at 612 by 792 units
            // gives x of about 2.78 and a height of about 2200.
            RectangleF rectangle = new RectangleF(m[6] * x, m[7] * x, m[0] * x, m[4] * x);

            try
            {
                // When /Filter holds an array of names, this cast fails and the catch below stores
                // the image the same way.
                PdfName filter = (PdfName)pdfObj.Get(PdfName.FILTER);
                if (filter != null)
                {
                    System.Drawing.Image i = pdfObj.GetDrawingImage();
                    string extension = ".";
                    if (filter == PdfName.DCTDECODE)
                    {
                        extension += PdfImageObject.ImageBytesType.JPG.FileExtension;
                    }
                    else if (filter == PdfName.JPXDECODE)
                    {
                        extension += PdfImageObject.ImageBytesType.JP2.FileExtension;
                    }
                    else if (filter == PdfName.FLATEDECODE)
                    {
                        extension += PdfImageObject.ImageBytesType.PNG.FileExtension;
                    }
                    else if (filter == PdfName.LZWDECODE)
                    {
                        extension += PdfImageObject.ImageBytesType.CCITT.FileExtension;
                    }
                    // Each key is the count before insertion, so keys never collide.
                    Images.Add(images.Count, new ImageData(i, new Rectangle((int)rectangle.X, (int)rectangle.Y, (int)rectangle.Width, (int)rectangle.Height)));
                }
                else
                {
                    // An image stored without any filter is added as well, as it was decoded above.
                    Images.Add(images.Count, new ImageData(img, new Rectangle((int)rectangle.X, (int)rectangle.Y, (int)rectangle.Width, (int)rectangle.Height)));
                }
            }
            catch
            {
                System.Drawing.Image i = pdfObj.GetDrawingImage();
                Images.Add(images.Count, new ImageData(i, new Rectangle((int)rectangle.X, (int)rectangle.Y, (int)rectangle.Width, (int)rectangle.Height)));
            }
        }

        public void RenderText(TextRenderInfo renderInfo) { }
    }
}
