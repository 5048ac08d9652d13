/*
 * Builds an edge map from a grayscale copy of the input. Each interior pixel of a new 24bpp bitmap
 * gets, in all channels, the largest absolute difference across the four opposite-neighbour pairs
 * around it: two diagonals, the vertical pair and the horizontal pair. The centre pixel's own
 * value is not used. Convert locks the grayscale source and the target, then runs Compute over all
 * interior rows or over parallel row bands writing disjoint rows of the shared target. The
 * one-pixel border is left as the new bitmap holds it, and the grayscale intermediate is disposed
 * before returning.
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
    public class BitmapFilter_EdgeDetection3 : BitmapFilter_Base
    {
        /// <summary>
        /// Compute reads only the first byte of each pixel as its intensity, relying on this
        /// grayscale pass.
        /// </summary>
        private readonly BitmapFilter_Grayscale m_GrayFilter = new BitmapFilter_Grayscale();

        public BitmapFilter_EdgeDetection3()
        {
            Name = Resources.txt_edgedetection3;
            ParallelSupport = true;
        }

        public override Bitmap Convert(Bitmap bmp)
        {
            Bitmap source = m_GrayFilter.Convert(Copy.CC(bmp));
            // Both bitmaps are locked as 24bpp below regardless of this format, so every pixel is
            // 3 bytes in Compute.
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
                // Bytes of padding after each row's pixel data; they are skipped together with the
                // right border column.
                int offset = stride - width*3;

                if (!BitmapGlobal.Parallel_Working)
                {
                    Compute(1, heightM1, src, dst, stride, widthM1, offset);
                }
                else
                {
                    // At most 8 bands. The last band also takes the rows left over by the integer
                    // division; e.g. height 50 with 8 bands gives step 6, and the last band covers
                    // rows 42 to 48.
                    int numberOfSections = Math.Min(Environment.ProcessorCount, 8);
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
                            // Max keeps row 0 out when step is 0, which happens if height is below
                            // the band count.
                            yStart = Math.Max(step*index, 1);
                            yStop = heightM1;
                        }
                        else
                        {
                            yStart = step*index;
                            yStop = step*(index + 1);
                        }
                        // Bands share src and dst but write disjoint row ranges, so no row is
                        // written twice.
                        Compute(yStart, yStop, src, dst, stride, widthM1, offset);
                    });
                }
            }
            source.UnlockBits(sourceData);
            target.UnlockBits(targetData);
            source.Dispose();
            return target;
        }

        /// <summary>
        /// Moves both pointers to row ystart and processes columns 1 to width-2 of rows ystart up
        /// to ystop-1. Each neighbour pair is read through offsets of ±stride and ±3 bytes.
        /// </summary>
        private unsafe void Compute(int ystart, int ystop, byte* src, byte* dst, int stride,
            int widthM1, int offset)
        {
            src += stride*ystart;
            dst += stride*ystart;

            int value, max;

            for (int y = ystart; y < ystop; y++)
            {
                // Skips column 0 so the left-hand reads at -3 stay inside the row.
                src += 3;
                dst += 3; // 1 pixel cropping on the left line
                for (int x = 1; x < widthM1; x++)
                {
                    // Each pair difference is made absolute and the largest is kept. Example:
                    // pairs 80/20, 50/40, 60/60 and 90/70 give differences 60, 10, 0 and 20, so
                    // max is 60.
                    max = 0;

                    // upper left
                    value = src[-stride - 3] - src[+stride + 3];
                    if (value < 0)
                    {
                        value = -value;
                    }
                    if (value > max)
                    {
                        max = value;
                    }

                    // upper right
                    value = src[-stride + 3] - src[stride - 3];
                    if (value < 0)
                    {
                        value = -value;
                    }
                    if (value > max)
                    {
                        max = value;
                    }

                    // upper
                    value = src[-stride] - src[stride];
                    if (value < 0)
                    {
                        value = -value;
                    }
                    if (value > max)
                    {
                        max = value;
                    }

                    // left
                    value = src[-3] - src[3];
                    if (value < 0)
                    {
                        value = -value;
                    }
                    if (value > max)
                    {
                        max = value;
                    }

                    // The value fits a byte since each difference lies between -255 and 255 before
                    // taking the absolute value; it is written to B, G and R.
                    dst[0] = (byte) max;
                    dst += 1;

                    dst[0] = (byte) max;
                    dst += 1;

                    dst[0] = (byte) max;
                    dst += 1;

                    // Advances one pixel in the source to match the three single-byte steps in the
                    // target.
                    src += 3;
                }
                // Per row the pointers advance 3 + (width-2)·3 + offset + 3, exactly one stride.
                src += offset + 3; // skip right part the same as we skipped at the left one
                dst += offset + 3; // skip right part the same as we skipped at the left one
            }
        }
    }
}
