using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace LordaVo.BitmapHelper
{
    public class BitmapFilter_ColorDepth:BitmapFilter_Base
    {
        public BitmapFilter_ColorDepth()
        {
            Name = "";
        }
        /// <summary>
        /// 保存为32位
        /// </summary>
        public void SaveAs32bpp(Bitmap bmp, string filename)
        {
            SaveAs(bmp, filename, 32);
        }

        /// <summary>
        /// 保存为24位
        /// </summary>
        public void SaveAs24bpp(Bitmap bmp, string filename)
        {
            SaveAs(bmp, filename, 24);
        }

        /// <summary>
        /// 保存为16位
        /// </summary>
        public void SaveAs16bpp(Bitmap bmp, string filename)
        {
            SaveAs(bmp, filename, 16);
        }

        /// <summary>
        /// 保存为8位
        /// </summary>
        public void SaveAs8bpp(Bitmap bmp, string filename)
        {
            SaveAs(bmp, filename, 8);
        }

        /// <summary>
        /// 将图像保存为指定色深的PNG位图。
        /// </summary>
        /// <param name="bmp">图像</param>
        /// <param name="filename">保存的文件名。</param>
        /// <param name="bpp">要保存的位深</param>
        public void SaveAs(Bitmap bmp, string filename, long bpp)
        {
            // Works on a copy in the pixel format of bpp, since the PNG encoder takes its depth
            // from the bitmap and not from the ColorDepth parameter. The caller's bitmap is never
            // touched by the save, and the copy is disposed after it.
            PixelFormat format = bpp == 8 ? PixelFormat.Format8bppIndexed : bpp == 16 ? PixelFormat.Format16bppRgb565 : bpp == 24 ? PixelFormat.Format24bppRgb : PixelFormat.Format32bppArgb;
            Bitmap sourceBmp = bmp.Clone(new Rectangle(0, 0, bmp.Width, bmp.Height), format);

            ImageCodecInfo ici = GetEncoderInfo("image/png");

            EncoderParameters eps = new EncoderParameters(2);
            // The cast to byte picks the byte overload, so the quality value is stored as a single
            // byte.
            eps.Param[0] = new EncoderParameter(Encoder.Quality, (byte)70);
            // bpp is a long on purpose: EncoderParameter has a long overload, and an int argument
            // would still widen to it, but the value must be one of 32, 24, 16 or 8.
            eps.Param[1] = new EncoderParameter(Encoder.ColorDepth, bpp);
            sourceBmp.Save(filename, ici, eps);
            sourceBmp.Dispose();
        }
        /// <summary>
        /// Returns the first encoder whose MIME type matches exactly (case-sensitive), or null when
        /// none matches.
        /// </summary>
        private static ImageCodecInfo GetEncoderInfo(String mimeType)
        {
            int j;
            ImageCodecInfo[] encoders;
            encoders = ImageCodecInfo.GetImageEncoders();
            for (j = 0; j < encoders.Length; ++j)
            {
                if (encoders[j].MimeType == mimeType)
                    return encoders[j];
            }
            return null;
        }

    }
}
