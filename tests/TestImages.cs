/*
 * Builds small test bitmaps pixel by pixel, runs a filter with the global parallel switch set for
 * one call, and compares two bitmaps pixel by pixel.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using LordaVo.BitmapHelper;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MyBitmap.Tests
{
    /// <summary>
    /// Makes small 24bpp test images and switches the filters' parallel path.
    /// </summary>
    public static class TestImages
    {
        public static Bitmap Make(int width, int height, Func<int, int, Color> color, PixelFormat format = PixelFormat.Format24bppRgb)
        {
            var bmp = new Bitmap(width, height, format);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    bmp.SetPixel(x, y, color(x, y));
            return bmp;
        }

        public static Bitmap Random(int width, int height, int seed, PixelFormat format = PixelFormat.Format24bppRgb)
        {
            var random = new Random(seed);
            // Make fills row by row and each pixel takes three Next calls in that order, so a
            // given seed gives the same image every time.
            return Make(width, height, (x, y) => Color.FromArgb(random.Next(256), random.Next(256), random.Next(256)), format);
        }

        public static Bitmap Convert(BitmapFilter_Base filter, Bitmap bmp, bool parallel)
        {
            BitmapGlobal.Parallel_Working = parallel;
            try
            {
                return filter.Convert(bmp);
            }
            finally
            {
                // The switch is reset to false, not to its earlier value, and this happens even
                // when Convert throws.
                BitmapGlobal.Parallel_Working = false;
            }
        }

        public static void SamePixels(Bitmap expected, Bitmap actual)
        {
            Assert.Equal(expected.Size, actual.Size);
            for (int y = 0; y < expected.Height; y++)
                for (int x = 0; x < expected.Width; x++)
                    Assert.True(expected.GetPixel(x, y).ToArgb() == actual.GetPixel(x, y).ToArgb(), "pixel " + x + "," + y);
        }
    }
}
