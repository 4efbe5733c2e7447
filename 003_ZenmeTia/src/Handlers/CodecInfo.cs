/*
 * Scans ImageCodecInfo.GetImageDecoders for the entry whose FormatID equals the format's Guid,
 * returning the first match or null when none matches.
 */
using System;
using System.Drawing.Imaging;


using iTextSharp.text;
using iTextSharp.text.pdf;
using iTextSharp.text.pdf.parser;

using BrireRex;

namespace ZenmeTia.Handlers
{
    class CodecInfo
    {
        public static ImageCodecInfo GetEncoder(ImageFormat format)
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
    }
}
