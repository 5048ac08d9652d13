/*
 * Produces an edge map from a grayscale copy of the input: each interior pixel of a new 24bpp
 * bitmap gets, in all three channels, the largest absolute intensity difference between that pixel
 * and its eight neighbours. Convert locks the grayscale source and the new target. It then runs
 * Compute either over all interior rows at once or over horizontal bands in Parallel.For. Every
 * band reads the shared source and writes only its own rows of the shared target. Compute never
 * writes the one-pixel border, so it keeps whatever the new bitmap holds, and the grayscale
 * intermediate is disposed before the target is returned.
 */
#region

using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading.Tasks;
using LordaVo.IO;
using LordaVo.MyBitmap.Properties;

#endregion

namespace LordaVo.BitmapHelper
{
    public class BitmapFilter_EdgeDetection2 : BitmapFilter_Base
    {
        /// <summary>
        /// Compute reads only the first byte of each source pixel as its intensity, which relies on
        /// this grayscale pass having run first.
        /// </summary>
        private readonly BitmapFilter_Grayscale m_GrayFilter = new BitmapFilter_Grayscale();

        public BitmapFilter_EdgeDetection2()
        {
            Name = Resources.txt_edgedetection2;
            ParallelSupport = true;
        }

        public override Bitmap Convert(Bitmap bmp)
        {
            Bitmap source = m_GrayFilter.Convert(Copy.CC(bmp));
            // The target takes the source's pixel format, but both bitmaps are locked as 24bpp
            // below, so Compute always sees 3 bytes per pixel.
            var target = new Bitmap(source.Width, source.Height, source.PixelFormat);

            BitmapData sourceData =
                source.LockBits(
                    new Rectangle(0, 0, source.Width, source.Height), ImageLockMode.ReadWrite,
                    PixelFormat.Format24bppRgb);
            BitmapData targetData =
                target.LockBits(
                    new Rectangle(0, 0, source.Width, source.Height), ImageLockMode.ReadWrite,
                    PixelFormat.Format24bppRgb);

            unsafe
            {
                var src = (byte*) sourceData.Scan0.ToPointer();
                var dst = (byte*) targetData.Scan0.ToPointer();
                int width = sourceData.Width;
                int height = sourceData.Height;
                int widthM1 = width - 1;
                int heightM1 = height - 1;
                int stride = targetData.Stride;
                // Padding bytes at the end of each row, e.g. width 10 gives 30 pixel bytes; with a
                // stride of 32 the offset is 2.
                int offset = stride - width*3;

                if (!BitmapGlobal.Parallel_Working)
                {
                    // Rows 1 to height-2 are processed (ystop is exclusive), since every pixel
                    // needs a row above and below it.
                    Compute(1, heightM1, src, dst, stride, widthM1, offset);
                }
                else
                {
                    int numberOfSections = Math.Min(Environment.ProcessorCount, 8);
                    // Example: height 100 on 8 cores gives step 12, so band 0 covers rows 1 to 11,
                    // bands 1 to 6 cover 12·i up to 12·(i+1), and the last band covers 84 to 98,
                    // taking the remainder.
                    int step = height/numberOfSections;
                    Parallel.For(0, numberOfSections, index =>
                    {
                        int yStart;
                        int yStop;

                        if (index == 0)
                        {
                            yStart = 1;
                            yStop = Math.Min(step, heightM1);
                        }
                        else if (index == numberOfSections - 1)
                        {
                            // When height is smaller than the band count, step is 0 and step*index
                            // can be 0. The Max keeps row 0 out, and the first and middle bands
                            // then get empty ranges.
                            yStart = Math.Max(step*index, 1);
                            yStop = heightM1;
                        }
                        else
                        {
                            yStart = step*index;
                            yStop = step*(index + 1);
                        }
                        Compute(yStart, yStop, src, dst, stride, widthM1, offset);
                    });
                }
            }
            // Both locks are released before the source is disposed; the target stays open for the
            // caller.
            source.UnlockBits(sourceData);
            target.UnlockBits(targetData);
            source.Dispose();
            return target;
        }

        /// <summary>
        /// Computes rows ystart up to ystop-1. It first moves both pointers to the start of row
        /// ystart, so bands run independently of each other. Each row skips column 0, handles
        /// columns 1 to width-2, then steps past the last column and the padding.
        /// </summary>
        private unsafe void Compute(int ystart, int ystop, byte* src, byte* dst, int stride,
            int widthM1, int offset)
        {
            src += stride*ystart;
            dst += stride*ystart;

            int value, max, curr;

            for (int y = ystart; y < ystop; y++)
            {
                // Skips column 0 in the source, so src points at the first pixel that has a left
                // neighbour.
                src += 3;
                dst += 3; // 1 pixel cropping on the left line
                for (int x = 1; x < widthM1; x++)
                {
                    max = 0;
                    // Only the first byte of each pixel is compared; all neighbours sit 3 bytes
                    // apart horizontally and one stride apart vertically.
                    curr = *src;

                    // upper left
                    value = curr - src[-stride - 3];
                    // Negating gives the absolute difference; the same compare-and-keep step
                    // repeats for every neighbour.
                    if (value < 0)
                    {
                        value = -value;
                    }
                    if (value > max)
                    {
                        max = value;
                    }

                    // upper
                    value = curr - src[-stride];
                    if (value < 0)
                    {
                        value = -value;
                    }
                    if (value > max)
                    {
                        max = value;
                    }

                    // upper right
                    value = curr - src[-stride + 3];
                    if (value < 0)
                    {
                        value = -value;
                    }
                    if (value > max)
                    {
                        max = value;
                    }

                    // left
                    value = curr - src[-3];
                    if (value < 0)
                    {
                        value = -value;
                    }
                    if (value > max)
                    {
                        max = value;
                    }

                    // right
                    value = curr - src[3];
                    if (value < 0)
                    {
                        value = -value;
                    }
                    if (value > max)
                    {
                        max = value;
                    }

                    // lower left
                    value = curr - src[stride - 3];
                    if (value < 0)
                    {
                        value = -value;
                    }
                    if (value > max)
                    {
                        max = value;
                    }

                    // lower
                    value = curr - src[stride];
                    if (value < 0)
                    {
                        value = -value;
                    }
                    if (value > max)
                    {
                        max = value;
                    }

                    // lower right
                    value = curr - src[stride + 3];
                    if (value < 0)
                    {
                        value = -value;
                    }
                    if (value > max)
                    {
                        max = value;
                    }

                    // The result never exceeds 255 because both operands are bytes. Example:
                    // centre 200 with neighbours ranging from 60 to 190 gives max 140, written to
                    // B, G and R.
                    dst[0] = (byte) max;
                    dst += 1;

                    dst[0] = (byte) max;
                    dst += 1;

                    dst[0] = (byte) max;
                    dst += 1;
                    // Moves the source on by one pixel, matching the three single-byte steps of
                    // dst.
                    src += 3;
                }
                // Per row the pointers advance 3 + (width-2)·3 + offset + 3 bytes, which equals
                // exactly one stride, keeping them aligned on row starts.
                src += offset + 3; // skip right part the same as we skipped at the left one
                dst += offset + 3; // skip right part the same as we skipped at the left one
            }
        }
    }
}
