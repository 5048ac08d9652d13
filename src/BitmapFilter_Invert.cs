/*
 * Inverts the red, green and blue channels of an image. When parallel work is enabled, Convert
 * rewrites the given bitmap in place row by row through FastBitmap and returns the same instance.
 * Otherwise it hands the bitmap to the base class, using the 5x5 matrix built in the constructor.
 */
#region

using System.Drawing;
using LordaVo.MyBitmap.Properties;

#endregion

namespace LordaVo.BitmapHelper
{
    /// <summary>
    ///     Simple invert bitmap image
    ///     Inherited from BitmapFilter_MatrixBase
    /// </summary>
    internal class BitmapFilter_Invert : BitmapFilter_MatrixBase
    {
        /// <summary>
        /// Sets up the matrix used by the base class when the parallel path is not taken.
        /// </summary>
        public BitmapFilter_Invert()
        {
            Name = Resources.txt_invert;
            ParallelSupport = true;

            // Create array for the filter.
            TheArray = new[]
            {
                new[] { -1f, 0f, 0f, 0f, 0f },
                new[] { 0f, -1f, 0f, 0f, 0f },
                new[] { 0f, 0f, -1f, 0f, 0f },
                new[] { 0f, 0f, 0f, 1f, 0f },
                new[] { 1f, 1f, 1f, 0f, 1f }
            };
            // Runs after TheArray is filled. The diagonal scales R, G and B by -1 and the last row
            // adds 1, so in normalised terms each channel becomes 1 - c (e.g. 0.2 becomes 0.8),
            // while alpha keeps factor 1.
            CreateMatrix();
        }

        /// <summary>
        ///     Converts an image to the inverse image by subtracting
        ///     each pixel's R, G and B color values from 255.
        /// </summary>
        public override unsafe Bitmap Convert(Bitmap bmp)
        {
            // This path modifies bmp itself and returns the same object rather than a new bitmap.
            if (BitmapGlobal.Parallel_Working)
            {
                int width = bmp.Width;
                int height = bmp.Height;

                using (var fast = new FastBitmap(bmp))
                {
                    System.Threading.Tasks.Parallel.For(0, height,
                        j =>
                        {
                            // Each task handles one whole row, so no two tasks touch the same
                            // pixels.
                            FastBitmap24.PixelData* ptrLine = fast.GetInitialPixelForRow(j);
                            for (int i = 0; i < width; i++)
                            {
                                // Example: R 30 becomes 225; alpha is not touched here.
                                ptrLine->R = (byte) (255 - ptrLine->R);
                                ptrLine->G = (byte) (255 - ptrLine->G);
                                ptrLine->B = (byte) (255 - ptrLine->B);
                                ptrLine++;
                            }
                        });
                }
                return bmp;
            }
            return base.Convert(bmp);
        }
    }
}
