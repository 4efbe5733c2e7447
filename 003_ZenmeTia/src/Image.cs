using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using ZenmeTia.Pdf;
using BrireRex.Binder.OCR;
using Rectangle = System.Drawing.Rectangle;

namespace ZenmeTia
{
    /// <summary>
    /// Classe responsável por realizar processamento de imagem.
    /// </summary>
    [Serializable()]
    public class Image : IDisposable
    {
        private int pages;
        private int index;

        private string path;
        private System.Drawing.Image image;
        private Bitmap currentBitmap;
        private MemoryStream stream;
        private Page textLayer;
        private EncoderParameters encoderParameters;

        /// <summary>
        /// Verifica se o caminho informado aponta para um documento em formato pdf.
        /// </summary>
        /// <value>The is PDF.</value>
        private bool isPdf
        {
            get
            {
                // Any path whose upper-cased form ends in "PDF" counts as a PDF, whatever its case
                // and whether or not a dot comes before it.
                return this.path.ToUpper().EndsWith("PDF");
            }
        }


        /// <summary>
        /// Creates new encoder parameters for the first frame of a
        /// multi-frame image, using LZW compression.
        /// </summary>
        private EncoderParameters BasicEncoder
        {
            get
            {
                // This stores a fresh parameter set in the field, and NewFrameEncoder changes that
                // same field. BasicEncoder must therefore be read before NewFrameEncoder.
                encoderParameters = new EncoderParameters(2);
                encoderParameters.Param[0] =
                    new EncoderParameter(Encoder.SaveFlag, (long)EncoderValue.MultiFrame);
                encoderParameters.Param[1] =
                    new EncoderParameter(Encoder.Compression, (long)EncoderValue.CompressionLZW);

                return encoderParameters;
            }
        }

        /// <summary>
        /// Updates the encoder parameters created by <see cref="BasicEncoder"/>
        /// to append a new page frame, using LZW compression.
        /// </summary>
        private EncoderParameters NewFrameEncoder
        {
            get
            {
                // This reuses the instance that BasicEncoder created and overwrites both of its
                // entries in place.
                encoderParameters.Param[0] =
                    new EncoderParameter(Encoder.SaveFlag, (long)EncoderValue.FrameDimensionPage);
                encoderParameters.Param[1] =
                    new EncoderParameter(Encoder.Compression, (long)EncoderValue.CompressionLZW);

                return encoderParameters;
            }
        }

        /// <summary>
        /// Retorna o tamnaho do documento em Bytes.
        /// </summary>
        public int Length
        {
            get
            {
                if (this.image == null)
                    return 0;

                // The size comes from re-encoding the active frame as PNG, so it is not the byte
                // count of the file on disk.
                using (MemoryStream ms = new MemoryStream())
                {
                    this.image.Save(ms, ImageFormat.Png);
                    return ms.ToArray().Length;
                }
            }
        }

        /// <summary>
        /// Gets the pages.
        /// </summary>
        /// <value>The pages.</value>
        public int Pages
        {
            get { return pages; }
            set { pages = value; }
        }
        
        /// <summary>
        /// Gets or sets the index.
        /// </summary>
        /// <value>The index.</value>
        public int Index
        {
            get { return index; }
            set { index = value; }
        }


        /// <summary>
        /// Pega o bitmap atual da imagem.
        /// </summary>
        /// <value>The bitmap.</value>
        public Bitmap Bitmap
        {
            get
            {
                // Reading this property disposes the bitmap it returned the previous time, so
                // callers must not keep using an earlier result.
                if (currentBitmap != null) currentBitmap.Dispose();
                currentBitmap = this.At(index);

                // At returns null when frame selection or PDF loading fails.
                if (currentBitmap == null)
                    return null;

                currentBitmap.SetResolution(image.HorizontalResolution, image.VerticalResolution);

                using (var gr = Graphics.FromImage(currentBitmap))
                {
                    gr.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                    gr.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    gr.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                    gr.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighSpeed;

                    gr.DrawImage(currentBitmap, new Rectangle(0, 0, currentBitmap.Width, currentBitmap.Height));
                }

                return currentBitmap;
            }
        }

        /// <summary>
        /// Returns a Image with the current frame.
        /// </summary>
        /// <value>The image.</value>
        public System.Drawing.Image Img
        {
            get
            {
                // GenerateImage disposes the bitmap it receives, and that bitmap is also the one
                // stored in currentBitmap. The result is a JPEG-encoded copy, so it is lossy.
                return this.GenerateImage(this.At(index));
            }
        }


        /// <summary>
        /// Retorna a camada de texto da página, 
        /// caso a imagem seja um pdf.
        /// </summary>
        /// <value>The text layer.</value>
        public Page TextLayer
        {
            get
            {
                if (!isPdf) return null;

                // Pages are 1-based here. Loading the page also replaces this.image with that
                // page's bitmap.
                this.LoadPDF(path, index + 1);

                return textLayer;
            }
        }


        /// <summary>
        /// Carrega a imagem informada.
        /// </summary>
        /// <param name="path">Endereço da imagem.</param>
        private void LoadImage(string path)
        {
            // The whole file is read into memory. GDI+ reads frames from this stream on demand, so
            // it has to stay open until Dispose.
            stream = new MemoryStream(System.IO.File.ReadAllBytes(path));

            this.image = System.Drawing.Image.FromStream(stream);

            // A single-frame image gives 1.
            this.pages = image.GetFrameCount(FrameDimension.Page);
        }

        /// <summary>
        /// Carrega o pdf informado.
        /// </summary>
        private void LoadPDF(string path, int page = 1)
        {
            using (Importer importer = new Importer(path))
            {
                // Every page load refreshes the page count from the PDF.
                this.pages = importer.Pages;

                //Tentar fazer a leitura do texto na própria image,
                //prioritizar as informações de texto no pdf ao em vez da imagem
                this.textLayer = importer.ExtractTextFromPage(page);

                //Verifica se há texto na página, caso tenha, renderizar a página; caso contrário, extrair as imagens da página.
                using (Bitmap bitmap = !string.IsNullOrEmpty(this.textLayer.Text)
                                    ? importer.GenerateBitmapFromPage(page - 1)
                                    : importer.ExtractBitmapFromPage(page))
                {
                    if (this.image != null) this.image.Dispose();
                    // The image is cloned so it outlives the using block that disposes the source
                    // bitmap.
                    if (bitmap != null) this.image = (System.Drawing.Image)bitmap.Clone();
                }
            }
        }

        private System.Drawing.Image GenerateImage(Bitmap bitmap)
        {
            System.Drawing.Image img;

            using (var newImage = bitmap)
            {
                newImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);

                using (var gr = Graphics.FromImage(newImage))
                {
                    gr.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                    gr.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    gr.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                    gr.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighSpeed;

                    gr.DrawImage(newImage, new Rectangle(0, 0, newImage.Width, newImage.Height));
                }

                // Saving to JPEG and decoding again gives an image that does not depend on
                // newImage, which is disposed when the block ends. The stream stays open, as
                // GDI+ reads the image from it for as long as the image lives.
                MemoryStream ms = new MemoryStream();
                newImage.Save(ms, ImageFormat.Jpeg);

                img = System.Drawing.Image.FromStream(ms);
            }

            return img;
        }

        /// <summary>
        /// Pega o Documento na index informada.
        /// </summary>
        /// <param name="index">Numero da página do documento.</param>
        /// <returns>O documento na página informada.</returns>
        private Bitmap At(int index)
        {
            try
            {
                // The bitmap from the previous call is released before a new one is produced.
                if (currentBitmap != null) currentBitmap.Dispose();

                if (!isPdf)
                {
                    // The index is 0-based within the first frame dimension. An out-of-range index
                    // throws, is caught, and yields null.
                    this.image.SelectActiveFrame(new FrameDimension(this.image.FrameDimensionsList[0]), index);
                }
                else
                {
                    // The PDF is reopened and the page reloaded on every call.
                    this.LoadPDF(path, index + 1);
                }

                // This copies the active frame, so selecting another frame later leaves the
                // returned bitmap unchanged.
                currentBitmap = new Bitmap(this.image);
                currentBitmap.SetResolution(image.HorizontalResolution, image.VerticalResolution);
                return currentBitmap;
            }
            catch
            {
                return null;
            }
        }

        /// Notifica de mudança de paginação.
        public Image Next()
        {
            // Next and Previous keep index within 0 to pages - 1. At either end they leave it
            // unchanged and still return this, so calls can chain.
            if (index + 1 < pages)
                index++;

            return this;
        }

        /// Notifica de mudança de paginação.
        public Image Previous()
        {
            if (index - 1 >= 0)
                index--;

            return this;
        }

        /// <summary>
        /// Inicializa uma nova instancia da classe Image.
        /// </summary>
        /// <param name="path">Caminho da imagem.</param>
        public Image(string path)
        {
            // A missing file is reported before any state is set.
            if (!System.IO.File.Exists(path))
                throw new InvalidOperationException(string.Format("Não foi possível encontrar o arquivo '{0}'.", path));

            this.path = path;
            // Any load failure surfaces as FileLoadException, and the inner exception is not
            // attached.
            try
            {
                // A path containing ".ini" anywhere loads nothing, so image stays null and pages
                // stays 0.
                if (this.path.Contains(".ini"))
                {
                    return;
                }
                else if (!this.isPdf)
                {
                    this.LoadImage(this.path);
                }
                else
                {
                    // Only page 1 is loaded at construction, while index stays 0.
                    this.LoadPDF(this.path);
                }
            }
            catch (Exception)
            {
                throw new FileLoadException(string.Format("Não foi possível abrir o arquivo '{0}'.", path));
            }
        }

        /// <summary>
        /// Dispose the instance from memory.
        /// </summary>
        public void Dispose()
        {
            // The image is released before its backing stream is closed.
            if (this.image != null)
                this.image.Dispose();

            if (this.stream != null)
                this.stream.Close();

            GC.Collect();
        }
    }
}
