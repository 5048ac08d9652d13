/*
 * Applies a minimum filter to a 24-bit image: each output pixel takes, per colour channel
 * separately, the smallest value found in a size×size window around it, with the window clipped at
 * the image edges. Convert locks the source and a new bitmap of the same size, then runs Compute
 * over all rows, either in one call or as parallel row bands followed by sequential seam strips.
 * The window size lives in m_size, which is set through Size, the object overload of Convert or
 * Load, and is written back as XML by Save.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Xml;

using LordaVo.BitmapHelper.Controls;
using LordaVo.IO;
using System.Threading.Tasks;

namespace LordaVo.BitmapHelper
{
    public class BitmapFilter_NoiseReduction : BitmapFilter_Base
    {
        // -------------------------------------------------------------------------
        public BitmapFilter_NoiseReduction()
        {
            Name = LordaVo.MyBitmap.Properties.Resources.txt_noisereduction;
            ParallelSupport = true;
        }
        // -------------------------------------------------------------------------
        int m_size = 3;
        // -------------------------------------------------------------------------
        public override Control_Base SettingsControl
        {
            get
            {
                // Created on first access, and the same instance is returned after that.
                if (m_SettingsControl == null) m_SettingsControl = new Control_NoiseReduction(this);
                return m_SettingsControl;
            }
        }
        // -------------------------------------------------------------------------
        public override Bitmap Convert(Bitmap source, object size)
        {
            // The as cast yields null for null or for anything that is not a boxed int, such as a
            // long or a string, so those inputs throw. The value is stored as given, without the
            // 2..9 clamp that Size applies.
            int? sizeValue = size as int?;
            if (sizeValue == null) throw new Exception("BitmapFilter_NoiseReduction needs a valid size object!");
            m_size = (int)sizeValue;
            return Convert(source);
        }
        // -------------------------------------------------------------------------
        public int Size
        {
            get { return m_size; }
            set
            {
                m_size = value;
                // Clamps to 2..9. A value of 12 is stored as 9, and Load also passes through here.
                if (m_size < 2) m_size = 2;
                if (m_size > 9) m_size = 9;
            }
        }
        // -------------------------------------------------------------------------
        public unsafe override Bitmap Convert(Bitmap source)
        {
            Bitmap newBitmap = new Bitmap(source.Width, source.Height, source.PixelFormat);

            // Both buffers are locked as Format24bppRgb, so Compute can treat every pixel as three
            // bytes in blue, green, red order.
            BitmapData BitmapData1 = source.LockBits(new Rectangle(0, 0, source.Width, source.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            BitmapData BitmapData2 = newBitmap.LockBits(new Rectangle(0, 0, source.Width, source.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);

            int size = m_size;
            int width = source.Width;
            int height = source.Height;

            int stride = BitmapData2.Stride; 
            // Compute uses one stride to step through both buffers, so they must match.
            if (stride != BitmapData1.Stride) throw new Exception("NoiseReduction: Bitmap strides not equal!");

            byte* baseSrc = (byte*)BitmapData1.Scan0.ToPointer();
            byte* baseDst = (byte*)BitmapData2.Scan0.ToPointer();

            if (BitmapGlobal.Parallel_Working == false)
            {
                Compute(0, height, baseSrc, baseDst, stride, size, width, height);
            }
            else
            {
                int Abschnitte = Math.Min(Environment.ProcessorCount, 8);
                // Example: with height 100, 4 bands and size 3, step is 25. The bands cover rows
                // 0..22, 28..47, 53..72 and 78..100, so the rows within size of each band boundary
                // are left out.
                int step = height / Abschnitte;
                int abstand = size;
                Parallel.For(0, Abschnitte, (index) =>
                {
                    int start;
                    int stop;
                    if (index == 0)
                    {
                        start = 0;
                        stop = step - abstand;
                    }
                    else if (index == Abschnitte - 1)
                    {
                        start = step * index + abstand;
                        stop = height;
                    }
                    else
                    {
                        start = step * index + abstand;
                        stop = step * (index + 1) - abstand;
                    }

                    Compute(start, stop, baseSrc, baseDst, stride, size, width, height);
                });
                // Fills the rows left out between neighbouring bands. In the example these are
                // 22..28, 47..53 and 72..78, run one after another once Parallel.For has returned.
                for (int x = 1; x < Abschnitte; x++) Compute(Math.Max(0, step * x - abstand), Math.Min(height, step * x + abstand), baseSrc, baseDst, stride, size, width, height);
            }

            source.UnlockBits(BitmapData1);
            newBitmap.UnlockBits(BitmapData2);
            // The source bitmap is disposed here, so callers must not use it after Convert
            // returns.
            source.Dispose();

            return newBitmap;
        }
        // -------------------------------------------------------------------------
        private unsafe void Compute(int startY, int stopY, byte* baseSrc, byte* baseDst, int stride, int size, int stopX, int height)
        {
            // For an even size the window is lopsided. With size 4, sizehalf is 2 and the offsets
            // run from -2 to +1.
            int sizehalf = size >> 1; // size / 2

            for (int y = startY; y < stopY; y++)
            {
                byte* scanlineSrc = baseSrc + (y * stride);
                byte* scanlineDst = baseDst + (y * stride);

                for (int x = 0; x < stopX; x++)
                {
                    // Each channel starts at the largest byte value. The centre pixel, reached
                    // when dy and dx equal sizehalf, always lies inside the image, so at least one
                    // sample lowers it.
                    byte minR=255, minG = minR, minB = minG; // set the max possible value
                    
                    for (int dy = 0; dy < size; dy++) // kernel dy
                    {
                        int calY = dy - sizehalf;
                        int posY = y + calY;
                        // The neighbourhood stops only at the image's edges, so a band gives the
                        // same rows as the whole image.
                        if (posY < 0) continue;
                        // posY only grows with dy, so once it passes the last row no later dy can
                        // fall inside, and break ends the loop.
                        if (posY >= height) break;

                        for (int dx = 0; dx < size; dx++) // kernel dx
                        {
                            int calX = dx - sizehalf;
                            int posX = x + calX;
                            if (posX < 0) continue;
                            if (posX >= stopX) break;

                            // scanlineSrc already points at the current pixel, so offsetting by
                            // calY rows and calX pixels reaches the neighbour at posX, posY.
                            byte* srcPixel = scanlineSrc + ((calY * stride) + (calX * 3));
                            byte byte1;

                            byte1 = srcPixel[2];
                            if (byte1 < minR) minR = byte1;

                            byte1 = srcPixel[1];
                            if (byte1 < minG) minG = byte1;

                            byte1 = srcPixel[0];
                            if (byte1 < minB) minB = byte1;

                        } // kernel dx
                    } // kernel dy
                    // write
                    scanlineDst[2] = minR;
                    scanlineDst[1] = minG;
                    scanlineDst[0] = minB;

                    // Both pointers move to the next 3-byte pixel, keeping them in step with x.
                    scanlineSrc += 3;
                    scanlineDst += 3;
                } // x
            } // y
        }
        // -------------------------------------------------------------------------
        public override void Save(MyXML xml)
        {
            xml.AddElement("Filter");
            xml.AddAttribute("Type", GetTypeString());
            // Stores the (already clamped) Size as a child element of the Filter element that
            // carries the type string.
            xml.AddEndElement("Size", MyConvert.FromInt(Size));
            xml.EndElement();
        }
        // -------------------------------------------------------------------------
        public override void Load(XmlNode node) // from node
        {
            XmlNodeList nodes = node.ChildNodes;
            // Reads the Size child and passes it through the clamping setter before the base class
            // loads its own data.
            Size = MyConvert.ToInt(MyXML.FromList(nodes, "Size").InnerText);
            base.Load(node);
        }
        // -------------------------------------------------------------------------
    }
}
