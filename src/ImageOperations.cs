using System.Drawing;

namespace LordaVo.BitmapHelper
{
    /// <summary>
    /// Pixel access to a gray bitmap, and the bitmap of a range of values.
    /// </summary>
    public unsafe class ImageOperations
    {
        /// <summary>
        /// One 24bpp pixel of a gray image; its first byte stands for all three.
        /// </summary>
        public struct PixelData
        {
            public byte gray;
            private fixed byte m_Rest[2];
        }

        private FastBitmap m_Locked;

        public Bitmap Bitmap { get; set; }

        /// <summary>
        /// Width and height.
        /// </summary>
        public Point PixelSize
        {
            get { return new Point(Bitmap.Width, Bitmap.Height); }
        }

        /// <summary>
        /// Locks the bitmap as 24bpp, whatever its own format.
        /// </summary>
        public void LockBitmap()
        {
            m_Locked = new FastBitmap(Bitmap);
        }

        public void UnlockBitmap()
        {
            m_Locked.Dispose();
        }

        public PixelData* PixelAt(int x, int y)
        {
            return (PixelData*)(m_Locked.GetInitialPixelForRow(y) + x);
        }

        /// <summary>
        /// A new bitmap of the values' size, each pixel gray at (value - min) / (max - min) of 255.
        /// </summary>
        public Bitmap Normalise(double[,] values, double min, double max)
        {
            int width = values.GetLength(0);
            int height = values.GetLength(1);
            var result = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            using (var fast = new FastBitmap(result))
            {
                for (int y = 0; y < height; y++)
                {
                    FastBitmap24.PixelData* p = fast.GetInitialPixelForRow(y);
                    for (int x = 0; x < width; x++, p++)
                    {
                        byte gray = (byte)((values[x, y] - min) / (max - min) * 255);
                        p->R = gray;
                        p->G = gray;
                        p->B = gray;
                    }
                }
            }
            return result;
        }
    }
}
