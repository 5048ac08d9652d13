/*
 * Pixellates a bitmap in place by replacing each square block with its average colour. Rows are
 * handled in bands of the block height. For each band, pointer c sums the R, G and B bytes of
 * every block along the row, and the sums are divided by the pixel count of each block. Pointer p
 * then repaints the same rows with those averages. The last band and the last block column may be
 * smaller, and their divisors are reduced to match. Block size is square, set through TheSize or
 * the overload taking a Size, and persisted to XML.
 */
#region

using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Xml;
using LordaVo.BitmapHelper.Controls;
using LordaVo.IO;
using LordaVo.MyBitmap.Properties;

#endregion

namespace LordaVo.BitmapHelper
{
    public class BitmapFilter_Pixellate : BitmapFilter_Base
    {
        /// <summary>
        /// Default block of 8 by 8 pixels.
        /// </summary>
        private Size m_Size = new Size(8, 8);

        /// <summary>
        /// Only the width is reported, and setting it makes the block square.
        /// </summary>
        public int TheSize
        {
            get { return m_Size.Width; }
            set { m_Size = new Size(value, value); }
        }

        public BitmapFilter_Pixellate()
        {
            Name = Resources.txt_pixellate;
        }

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public override Control_Base SettingsControl
        {
            get
            {
                if (m_SettingsControl == null)
                    m_SettingsControl = new Control_Pixellate(this);
                return m_SettingsControl;
            }
        }

        public override Bitmap Convert(Bitmap bmp)
        {
            BitmapData bmData = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height),
                ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);

            const int nPixelSize = 3;
            Size size = m_Size;
            unsafe
            {
                const int startY = 0;
                int stopY = bmp.Height;
                int width = bmp.Width;
                // Padding bytes at each row end, skipped by both pointers.
                int offSet = bmData.Stride - width*nPixelSize;

                // Example: width 20 with block 8 gives 19/8+1 = 3 blocks and rest 19%8+1 = 4, so
                // the last block is 4 pixels wide. A width that divides evenly gives a rest of a
                // full block.
                int numberOfHorizontalBlocks = ((width - 1)/size.Width) + 1;
                int restHorizontal = ((width - 1)%size.Width) + 1;
                var p = (byte*) bmData.Scan0.ToPointer();
                // c reads ahead through a band while p lags behind to repaint it, both starting at
                // the first row.
                var c = p;
                // Three running sums (R, G, B) per horizontal block.
                var avgs = new int[numberOfHorizontalBlocks*3];
                int paintY = startY;
                for (int j = startY; j < stopY;)
                {
                    // Sums are reset for every band.
                    Array.Clear(avgs, 0, numberOfHorizontalBlocks*3);
                    int tempY;
                    // tempY ends as the number of rows in this band, which is smaller than the
                    // block height only for the last band.
                    for (tempY = 0; (tempY < size.Height) && (j < stopY); tempY++, j++)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            int avgIndex = (x/size.Width)*3;
                            avgs[avgIndex] += c[2]; // red
                            avgs[avgIndex + 1] += c[1]; // green
                            avgs[avgIndex + 2] += c[0]; // blue

                            c += nPixelSize;
                        }
                        c += offSet;
                    }
                    // Example: height 20 with block 8 leaves a last band of 4 rows, so divVert is
                    // 4·8 = 32, and with rest 4 the last block's divisor vertR is 16.
                    int divVert = tempY*size.Width;
                    int vertR = tempY*restHorizontal;
                    int i = 0;
                    int avgValIndex = 0;
                    while (i < numberOfHorizontalBlocks - 1)
                    {
                        // compute average values
                        avgs[avgValIndex] /= divVert;
                        avgs[avgValIndex + 1] /= divVert;
                        avgs[avgValIndex + 2] /= divVert;

                        i++;
                        avgValIndex += 3;
                    }
                    // for the last rest-block, we have a potentially different local divisor
                    avgs[avgValIndex] /= vertR;
                    avgs[avgValIndex + 1] /= vertR;
                    avgs[avgValIndex + 2] /= vertR;

                    // paint down all blocks
                    for (tempY = 0; (tempY < size.Height) && (paintY < stopY); tempY++, paintY++)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            // avg index
                            int avgIndex = (x/size.Width)*3;

                            // Bytes are stored as B, G, R in 24bpp memory, matching the order the
                            // sums were taken.
                            p[2] = (byte) avgs[avgIndex]; // red
                            p[1] = (byte) avgs[avgIndex + 1]; // green
                            p[0] = (byte) avgs[avgIndex + 2]; // blue

                            p += nPixelSize;
                        }
                        p += offSet;
                    }
                }
                bmp.UnlockBits(bmData);
            }
            return bmp;
        }

        /// <summary>
        /// The new size stays in effect for later calls. The object must be a Size, and its height
        /// is used as given rather than squared.
        /// </summary>
        public override Bitmap Convert(Bitmap bmp, object size)
        {
            m_Size = (Size) size;
            return Convert(bmp);
        }

        public override void Save(MyXML xml)
        {
            xml.AddElement("Filter");
            xml.AddAttribute("Type", GetTypeString());
            // Only the width is saved, so a non-square size from the other overload is stored as
            // square.
            xml.AddEndElement("Size", MyConvert.FromInt(TheSize));
            xml.EndElement();
        }

        public override void Load(XmlNode node)
        {
            XmlNodeList childs = node.ChildNodes;
            // Sets a square block size through TheSize.
            TheSize = MyConvert.ToInt(MyXML.FromList(childs, "Size").InnerText);
            base.Load(node);
        }
    }
}
