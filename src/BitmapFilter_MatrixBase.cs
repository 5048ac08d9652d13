/*
 * Recolors bitmaps through a 5x5 GDI+ color matrix. TheArray holds the matrix values, CreateMatrix
 * copies them into the shared ImageAttributes, and Convert redraws each bitmap through those
 * attributes; both hold lockThis1.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace LordaVo.BitmapHelper
{
    public class BitmapFilter_MatrixBase : BitmapFilter_Base
    {
        protected ColorMatrix TheMatrix = new ColorMatrix();
        protected ImageAttributes ImageAttribute = new ImageAttributes();

        /// <summary>
        /// Starts as the identity matrix, so an unchanged filter leaves colors as they are.
        /// </summary>
        protected float[][] TheArray =
        {
            new float[]{1,0,0,0,0},
            new float[]{0,1,0,0,0},
            new float[]{0,0,1,0,0},
            new float[]{0,0,0,1,0},
            new float[]{0,0,0,0,1}
        };

        public BitmapFilter_MatrixBase()
        {
            CreateMatrix();
        }

        /// <summary>
        /// Call this after editing TheArray; the new values take effect only here.
        /// </summary>
        protected void CreateMatrix()
        {
            lock (lockThis1)
            {
                TheMatrix = new ColorMatrix(TheArray);
                ImageAttribute.SetColorMatrix(TheMatrix);
            }
        }

        public override Bitmap Convert(Bitmap bmp)
        {
            Bitmap TempBitmap = new Bitmap(bmp.Width, bmp.Height);
            lock (lockThis1)
            {
                // Drawing inside the lock keeps the attributes from changing partway through a
                // draw.
                using (Graphics MyGraphics = Graphics.FromImage(TempBitmap))
                    MyGraphics.DrawImage(bmp, new Rectangle(0, 0, bmp.Width, bmp.Height), 0, 0, bmp.Width, bmp.Height, GraphicsUnit.Pixel, ImageAttribute);
            }
            // The input is disposed, so callers must use only the returned bitmap.
            bmp.Dispose();
            return TempBitmap;
        }

        /// <summary>
        /// Returns the product f2 × f1: entry [r,c] is the dot product of row r of f2 with column c
        /// of f1.
        /// </summary>
        public static ColorMatrix Multiply(ColorMatrix f1, ColorMatrix f2)
        {
            ColorMatrix Temp = new ColorMatrix();
            int Iterator, Iterator2;
            int Dimension = 5;
            float[] Column = new float[Dimension];
            for (Iterator = 0; Iterator < Dimension; Iterator++)
            {
                for (Iterator2 = 0; Iterator2 < Dimension; Iterator2++)
                {
                    // Copies column Iterator of f1, which is read again for every row of f2.
                    Column[Iterator2] = f1[Iterator2, Iterator];
                }
                for (Iterator2 = 0; Iterator2 < Dimension; Iterator2++)
                {
                    float s = 0;
                    for (int j = 0; j < Dimension; j++)
                        s += f2[Iterator2, j] * Column[j];
                    Temp[Iterator2, Iterator] = s;
                }
            }

            return Temp;
        }

    }
}
