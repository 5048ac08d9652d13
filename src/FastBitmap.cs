using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace LordaVo.BitmapHelper
{
    public static class FastBitmap24
    {
        /// <summary>
        /// One pixel of a 24bpp row, stored blue, green, red.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct PixelData
        {
            public byte B;
            public byte G;
            public byte R;
        }
    }

    /// <summary>
    /// Gives direct access to the rows of a bitmap locked as 24bpp; the caller must unlock it.
    /// </summary>
    public unsafe class FastBitmapW24
    {
        private readonly Bitmap m_Bitmap;
        private BitmapData m_Data;

        public FastBitmapW24(Bitmap bitmap)
        {
            m_Bitmap = bitmap;
        }

        public void Lock()
        {
            Lock(ImageLockMode.ReadWrite);
        }

        public void Lock(ImageLockMode mode)
        {
            m_Data = m_Bitmap.LockBits(new Rectangle(0, 0, m_Bitmap.Width, m_Bitmap.Height), mode, PixelFormat.Format24bppRgb);
        }

        public void Unlock()
        {
            m_Bitmap.UnlockBits(m_Data);
        }

        public FastBitmap24.PixelData* GetInitialPixelForRow(int y)
        {
            return (FastBitmap24.PixelData*)((byte*)m_Data.Scan0.ToPointer() + y * m_Data.Stride);
        }

        /// <summary>
        /// A new bitmap of the same size and pixel format with the same pixels.
        /// </summary>
        public static Bitmap CopyBitmap(Bitmap org)
        {
            var rect = new Rectangle(0, 0, org.Width, org.Height);
            var copy = new Bitmap(org.Width, org.Height, org.PixelFormat);
            BitmapData src = org.LockBits(rect, ImageLockMode.ReadOnly, org.PixelFormat);
            BitmapData dst = copy.LockBits(rect, ImageLockMode.WriteOnly, org.PixelFormat);
            long length = (long)src.Stride * org.Height;
            Buffer.MemoryCopy(src.Scan0.ToPointer(), dst.Scan0.ToPointer(), length, length);
            copy.UnlockBits(dst);
            org.UnlockBits(src);
            return copy;
        }
    }

    public static class FastBitmapW32
    {
        /// <summary>
        /// A copy of a 32bpp ARGB or PARGB bitmap in its own format.
        /// </summary>
        public static Bitmap CopyBitmap(Bitmap org)
        {
            return FastBitmapW24.CopyBitmap(org);
        }
    }

    /// <summary>
    /// Locks the whole bitmap read/write as 24bpp until it is disposed.
    /// </summary>
    public class FastBitmap : FastBitmapW24, IDisposable
    {
        public FastBitmap(Bitmap bitmap) : base(bitmap)
        {
            Lock();
        }

        public void Dispose()
        {
            Unlock();
        }
    }
}
