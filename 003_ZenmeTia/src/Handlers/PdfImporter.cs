/*
 * Builds a multipage LZW-compressed TIFF in memory from the pages of a PDF that carry no
 * extractable text, taking the first image on each such page. The reader opens in the constructor
 * and stays open until Dispose, which also releases the shared encoder parameters. ImageStream
 * walks the pages in order: the first image found is saved as the TIFF's first frame and kept as
 * the frame holder, later pages are appended to it with SaveAdd, and a final flush closes the
 * file.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

using iTextSharp.text.pdf;
using iTextSharp.text.pdf.parser;

using BrireRex;

using Bitmap = System.Drawing.Bitmap;

namespace ZenmeTia.Handlers
{
    using Image = System.Drawing.Image;

    class PdfImporter : IDisposable
    {
        private PdfReader reader;
        private string path;

        /// <summary>
        /// Both properties below fill this single object, so reading one overwrites the other's
        /// settings, and each result must be used before the other property is read.
        /// </summary>
        private EncoderParameters encoderParameters;
        private EncoderParameters EncoderParameters
        {
            get
            {
                if (encoderParameters == null) { encoderParameters = new EncoderParameters(2); }
                // MultiFrame on the first Save starts a TIFF that accepts further frames.
                encoderParameters.Param[0] = new EncoderParameter(Encoder.SaveFlag, (long)EncoderValue.MultiFrame);
                encoderParameters.Param[1] = new EncoderParameter(System.Drawing.Imaging.Encoder.Compression, (long)EncoderValue.CompressionLZW);
                return encoderParameters;
            }
        }

        private EncoderParameters EncoderParametersMultipage
        {
            get
            {
                if (encoderParameters == null) encoderParameters = new EncoderParameters(2);
                // FrameDimensionPage makes each SaveAdd call write a new page of that TIFF.
                encoderParameters.Param[0] = new EncoderParameter(Encoder.SaveFlag, (long)EncoderValue.FrameDimensionPage);
                encoderParameters.Param[1] = new EncoderParameter(System.Drawing.Imaging.Encoder.Compression, (long)EncoderValue.CompressionLZW);
                return encoderParameters;
            }
        }

        public PdfImporter(string path)
        {
            this.path = path;
            reader = new PdfReader(this.path);
        }

        public void Dispose()
        {
            reader.Close();
            reader.Dispose();

            encoderParameters?.Dispose();
        }

        internal MemoryStream ImageStream
        {
            get
            {
                // Each read parses the whole PDF again and returns a fresh stream that the caller
                // owns.
                MemoryStream stream = new MemoryStream();
                Image originalImage = null;
                for (int i = 1; i <= reader.NumberOfPages; i++)
                {
                    // Only pages whose text is empty after trimming are treated as scanned images;
                    // pages with any extractable text are skipped.
                    if (PdfTextExtractor.GetTextFromPage(reader, i).Trim() == string.Empty)
                    {
                        using (Bitmap b = ExtractorBitmapFromPage(reader, i))
                        {
                            // The page bitmap is disposed right after this call, so AddPage clones
                            // the first one to keep as the frame holder, while later pages are
                            // written before disposal.
                            originalImage = AddPage(stream, originalImage, b);
                        }
                    }
                }
                // A flush after the last page completes the TIFF in the stream; with no such page
                // the stream stays empty.
                if (originalImage != null)
                {
                    using (EncoderParameters flush = new EncoderParameters(1))
                    {
                        flush.Param[0] = new EncoderParameter(Encoder.SaveFlag, (long)EncoderValue.Flush);
                        originalImage.SaveAdd(flush);
                    }
                    originalImage.Dispose();
                }
                return stream;
            }
        }

        private Image AddPage(MemoryStream stream, Image data, Bitmap bitmap)
        {
            if (data == null)
            {
                data = (Image)bitmap.Clone();
                data.Save(stream, CodecInfo.GetEncoder(ImageFormat.Tiff), EncoderParameters);
            }
            else
            {
                data.SaveAdd(bitmap, EncoderParametersMultipage);
            }
            return data;
        }


        private Bitmap ExtractorBitmapFromPage(PdfReader reader, int index)
        {
            Bitmap bitmap = null;
            var strategy = new PdfReaderContentParser(reader);
            using (ImageRenderListener listener = new ImageRenderListener())
            {
                strategy.ProcessContent(index, listener);
                // A page with no image throws here, and ImageStream does not catch it, so the
                // whole read fails.
                if (listener.Images.Count == 0) throw new NullReferenceException();
                // The image is cloned because disposing the listener disposes every image it
                // collected.
                bitmap = (Bitmap)listener.Images.First().Value.Img.Clone();
            }
            strategy = null;
            return bitmap;
        }
    }
}
