/*
 * Asserts, for a random 24bpp image and a random 32bpp ARGB image, that Copy.CC gives a different
 * object with the input's pixel format and pixels, and that passing null gives null.
 */
using System.Drawing;
using System.Drawing.Imaging;
using LordaVo.BitmapHelper;
using Xunit;

namespace MyBitmap.Tests
{
    public class CopyTests
    {
        [Theory]
        [InlineData(PixelFormat.Format24bppRgb)]
        [InlineData(PixelFormat.Format32bppArgb)]
        public void CopyGivesAnotherBitmapWithTheSamePixels(PixelFormat format)
        {
            Bitmap org = TestImages.Random(5, 3, 3, format);
            Bitmap copy = Copy.CC(org);
            Assert.NotSame(org, copy);
            Assert.Equal(format, copy.PixelFormat);
            TestImages.SamePixels(org, copy);
            Assert.Null(Copy.CC(null));
        }
    }
}
