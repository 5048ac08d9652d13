/*
 * Runs xUnit tests of the filters. Each builds small images with TestImages, runs a filter and
 * compares pixels with values worked out by hand. Tests that take a bool run once for each value
 * of parallel through TestImages.Convert, and the others call Convert directly. Two of them also
 * check that the caller's bitmap is left unchanged, and the last one checks the order of colour
 * matrix multiplication.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using LordaVo.BitmapHelper;
using Xunit;

namespace MyBitmap.Tests
{
    public class FilterTests
    {
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void BlackWhiteTurnsTheThresholdWhite(bool parallel)
        {
            // Gray 120 equals the default threshold, gray 119 lies below it.
            Bitmap bmp = TestImages.Make(2, 1, (x, y) => x == 0 ? Color.FromArgb(120, 120, 120) : Color.FromArgb(119, 119, 119));
            Bitmap result = TestImages.Convert(new BitmapFilter_BW(), bmp, parallel);
            // ToArgb is compared because GetPixel returns an unnamed colour, which is not Equal to
            // the named Color.White.
            Assert.Equal(Color.White.ToArgb(), result.GetPixel(0, 0).ToArgb());
            Assert.Equal(Color.Black.ToArgb(), result.GetPixel(1, 0).ToArgb());
        }

        [Fact]
        public void SeparationKeepsOneChannel()
        {
            Color color = Color.FromArgb(10, 20, 30);
            // Each filter gets a fresh 1 x 1 image, and both sides are unnamed ARGB colours, so
            // Color equality holds when the channels match.
            Assert.Equal(Color.FromArgb(10, 0, 0), new BitmapFilter_Red().Convert(TestImages.Make(1, 1, (x, y) => color)).GetPixel(0, 0));
            Assert.Equal(Color.FromArgb(0, 20, 0), new BitmapFilter_Green().Convert(TestImages.Make(1, 1, (x, y) => color)).GetPixel(0, 0));
            Assert.Equal(Color.FromArgb(0, 0, 30), new BitmapFilter_Blue().Convert(TestImages.Make(1, 1, (x, y) => color)).GetPixel(0, 0));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void GrayscaleAndInvert(bool parallel)
        {
            Color gray = TestImages.Convert(new BitmapFilter_Grayscale(), TestImages.Make(1, 1, (x, y) => Color.Red), parallel).GetPixel(0, 0);
            // The range only allows for rounding, and all three channels must hold the same value.
            Assert.InRange(gray.R, 75, 77);
            Assert.True(gray.R == gray.G && gray.G == gray.B);

            Color inverted = TestImages.Convert(new BitmapFilter_Invert(), TestImages.Make(1, 1, (x, y) => Color.FromArgb(10, 20, 30)), parallel).GetPixel(0, 0);
            // Each channel becomes 255 minus itself: 255-10=245, 255-20=235, 255-30=225.
            Assert.Equal(Color.FromArgb(245, 235, 225), inverted);
        }

        [Theory]
        [InlineData(typeof(BitmapFilter_EdgeDetection2), false)]
        [InlineData(typeof(BitmapFilter_EdgeDetection2), true)]
        [InlineData(typeof(BitmapFilter_EdgeDetection3), false)]
        [InlineData(typeof(BitmapFilter_EdgeDetection3), true)]
        public void EdgeDetectionMarksBothSidesOfAStep(Type type, bool parallel)
        {
            // The outer rows and columns stay black, also in a band of its own, and the caller's
            // bitmap is left as it is.
            Bitmap bmp = TestImages.Make(12, 10, (x, y) => x < 6 ? Color.Black : Color.White);
            Bitmap result = TestImages.Convert((BitmapFilter_Base)Activator.CreateInstance(type), bmp, parallel);
            for (int y = 0; y < 10; y++)
                for (int x = 0; x < 12; x++)
                    Assert.True((y > 0 && y < 9 && (x == 5 || x == 6) ? 255 : 0) == result.GetPixel(x, y).R, "pixel " + x + "," + y);
            Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(11, 9).ToArgb());
            // Two rows are fewer than the sections with three or more processors, and have no inner row.
            Bitmap flat = TestImages.Convert((BitmapFilter_Base)Activator.CreateInstance(type), TestImages.Make(12, 2, (x, y) => x < 6 ? Color.Black : Color.White), parallel);
            for (int x = 0; x < 12; x++)
                Assert.Equal(0, flat.GetPixel(x, 0).R);
        }

        [Fact]
        public void NoiseReductionTakesTheWindowMinimum()
        {
            // One dark pixel in the middle spreads over its 3 x 3 window only.
            Bitmap bmp = TestImages.Make(5, 5, (x, y) => x == 2 && y == 2 ? Color.FromArgb(10, 20, 30) : Color.White);
            Bitmap result = new BitmapFilter_NoiseReduction().Convert(bmp, 3);
            for (int y = 0; y < 5; y++)
                for (int x = 0; x < 5; x++)
                    Assert.Equal((Math.Abs(x - 2) <= 1 && Math.Abs(y - 2) <= 1 ? Color.FromArgb(10, 20, 30) : Color.White).ToArgb(), result.GetPixel(x, y).ToArgb());
            // Assert.Throws matches the exact type, so a string parameter must raise a plain
            // Exception, not a subclass.
            Assert.Throws<Exception>(() => new BitmapFilter_NoiseReduction().Convert(TestImages.Make(5, 5, (x, y) => Color.White), "3"));
        }

        [Fact]
        public void NoiseReductionGivesTheSamePixelsOnBothPaths()
        {
            Bitmap serial = TestImages.Convert(new BitmapFilter_NoiseReduction(), TestImages.Random(40, 37, 1), false);
            Bitmap parallel = TestImages.Convert(new BitmapFilter_NoiseReduction(), TestImages.Random(40, 37, 1), true);
            // Both inputs come from the same TestImages.Random arguments, and the two outputs must
            // match pixel for pixel.
            TestImages.SamePixels(serial, parallel);
        }

        [Fact]
        public void NormaliseStretchesTheSharpenedRange()
        {
            // The border keeps its gray 90, the centre becomes 100 + 33 * 40: the lowest and the
            // highest value.
            Bitmap bmp = TestImages.Make(3, 3, (x, y) => x == 1 && y == 1 ? Color.FromArgb(100, 100, 100) : Color.FromArgb(90, 90, 90));
            Bitmap result = new BitmapFilter_Normalize().Convert(bmp);
            // The highest value maps to 255 and the lowest to 0, so these two pixels pin the whole
            // stretch.
            Assert.Equal(Color.FromArgb(255, 255, 255), result.GetPixel(1, 1));
            Assert.Equal(Color.FromArgb(0, 0, 0), result.GetPixel(0, 0));
            Assert.Equal(Color.FromArgb(100, 100, 100), bmp.GetPixel(1, 1));
        }

        [Fact]
        public void PixellateAveragesBlocksWithANarrowerLast()
        {
            // Width 3 in blocks of 2: the last block is one pixel wide.
            Bitmap bmp = TestImages.Make(3, 2, (x, y) => Color.FromArgb(x * 100, y * 50, 0));
            // The first block averages x 0 to 1 and y 0 to 1: red (0+100+0+100)/4=50 and green
            // (0+0+50+50)/4=25. The last block holds only x 2: red 200 and green (0+50)/2=25.
            Bitmap result = new BitmapFilter_Pixellate().Convert(bmp, new Size(2, 2));
            Assert.Equal(Color.FromArgb(50, 25, 0), result.GetPixel(0, 1));
            Assert.Equal(Color.FromArgb(50, 25, 0), result.GetPixel(1, 0));
            Assert.Equal(Color.FromArgb(200, 25, 0), result.GetPixel(2, 1));
        }

        [Fact]
        public void SaveAsWritesAPngWithTheSamePixels()
        {
            Bitmap bmp = TestImages.Random(7, 5, 2);
            string file = Path.GetTempFileName();
            new BitmapFilter_ColorDepth().SaveAs24bpp(bmp, file);
            // The loaded bitmap keeps the file open until it is disposed, so it must be released
            // before File.Delete.
            using (var loaded = new Bitmap(file))
            {
                Assert.Equal(ImageFormat.Png, loaded.RawFormat);
                TestImages.SamePixels(bmp, loaded);
            }
            // A 24-bit PNG has colour type 2 (RGB) in its header.
            Assert.Equal(2, File.ReadAllBytes(file)[25]);
            File.Delete(file);
        }

        [Fact]
        public void MultiplyAppliesTheSecondMatrixFirst()
        {
            // Halve red, then add 0.25 to red: the product scales by 0.5 and translates by 0.25.
            var translate = new ColorMatrix { Matrix40 = 0.25f };
            var halve = new ColorMatrix { Matrix00 = 0.5f };
            ColorMatrix product = BitmapFilter_MatrixBase.Multiply(translate, halve);
            Assert.Equal(0.5f, product.Matrix00);
            Assert.Equal(0.25f, product.Matrix40);
            // With the halving applied after the translation, the 0.25 offset is itself halved to
            // 0.125, so the order of the arguments changes the result.
            Assert.Equal(0.125f, BitmapFilter_MatrixBase.Multiply(halve, translate).Matrix40);
        }
    }
}
