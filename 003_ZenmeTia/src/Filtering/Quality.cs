/*
 * Recompresses the bitmap as JPEG at quality Intensity in memory and decodes it back, so the
 * returned bitmap carries JPEG's losses and keeps the input's dpi.
 */
using System.Drawing.Imaging;
using System.Drawing;
using System.IO;
using System;

namespace ZenmeTia.Filtering
{
    class Quality : IFilter
    {
        private ImageCodecInfo GetEncoder(ImageFormat format)
        {
            ImageCodecInfo[] codecs = ImageCodecInfo.GetImageDecoders();

            foreach (ImageCodecInfo codec in codecs)
            {
                if (codec.FormatID == format.Guid)
                {
                    return codec;
                }
            }
            return null;
        }

        public override Bitmap Apply(Bitmap bitmap)
        {
            using (MemoryStream streamJPG = new MemoryStream())
            {
                ImageCodecInfo codec = GetEncoder(ImageFormat.Jpeg);

                System.Drawing.Imaging.Encoder quality = System.Drawing.Imaging.Encoder.Quality;

                EncoderParameters parameters = new EncoderParameters(1);
                // JPEG quality runs from 0 to 100; a lower value gives smaller data and more loss.
                EncoderParameter myEncoderParameter = new EncoderParameter(quality, this.Intensity);
                parameters.Param[0] = myEncoderParameter;

                // A clone is saved so that the caller's bitmap stays untouched.
                Bitmap tmp = bitmap.Clone(new Rectangle(0, 0, bitmap.Width, bitmap.Height), bitmap.PixelFormat);
                tmp.SetResolution(bitmap.HorizontalResolution, bitmap.VerticalResolution);
                tmp.Save(streamJPG, codec, parameters);

                // The decoded image is copied into a new Bitmap because an image from FromStream
                // needs its stream, which is closed on return; the copy's dpi is then set again.
                tmp = new Bitmap(System.Drawing.Image.FromStream(streamJPG));
                tmp.SetResolution(bitmap.HorizontalResolution, bitmap.VerticalResolution);
                return tmp;
            }
        }
    }
}
