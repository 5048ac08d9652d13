/*
 * Turns a bitmap into pure black and white in place. Each pixel's weighted brightness is compared
 * with a byte threshold: the pixel becomes white (255) when it reaches the threshold and black (0)
 * otherwise. Convert uses either a sequential pointer loop or a row-parallel loop, chosen by a
 * global flag, and both apply the same rule. The threshold is the only setting; Save writes it to
 * XML and Load reads it back before passing the node to the base class.
 */
using System;
using System.Drawing;
using LordaVo.BitmapHelper.Controls;
using LordaVo.IO;
using System.Xml;
using System.Drawing.Imaging;
using LordaVo.MyBitmap;

namespace LordaVo.BitmapHelper
{
    /// <summary>
    /// Filter für Schwarz/Weiß
    /// </summary>
    public class BitmapFilter_BW : BitmapFilter_Base
    {
        /// <summary>
        /// Schwellenwert
        /// </summary>
        private byte m_schwelle = 120;

        /// <summary>
        /// Konstruktor
        /// </summary>
        public BitmapFilter_BW()
        {
            Name = LordaVo.MyBitmap.Properties.Resources.txt_blackwhite;
            ParallelSupport = true;
        }

        /// <summary>
        /// SettingsControl
        /// </summary>
        public override Control_Base SettingsControl
        {
            get
            {
                // The settings control is created on first access and then reused, bound to this
                // filter instance.
                if (m_SettingsControl == null)
                {
                    m_SettingsControl = new Control_BlackWhite(this);
                }
                return m_SettingsControl;
            }
        }

        /// <summary>
        /// Schwelle
        /// </summary>
        public byte Schwelle
        {
            get { return m_schwelle; }
            set
            {
                m_schwelle = value;
                if (m_schwelle < 0)
                {
                    m_schwelle = 0;
                }
                if (m_schwelle > 255)
                {
                    m_schwelle = 255;
                }
            }
        }
        
        /// <summary>
        /// Berechnet den Filter
        /// </summary>
        /// <param name="bmp">übergebenes Bitmap</param>
        /// <returns>neues Bitmap</returns>
        public override unsafe Bitmap Convert(Bitmap bmp)
        {
            // Copied to a local so the whole conversion, every parallel row included, uses the
            // threshold value read at the start.
            byte schwelle = m_schwelle;
            if (!BitmapGlobal.Parallel_Working)
            {
                // Locking as 24bpp RGB gives three bytes per pixel in blue, green, red order,
                // which the offsets below rely on.
                BitmapData data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
                byte* scan0 = (byte*)data.Scan0.ToPointer();
                byte* pixel = scan0;
                for (uint pix = 0; pix < bmp.Width * bmp.Height; pix++)
                {
                    // Rows can be padded, so at each row start the pointer is recomputed from
                    // Stride rather than carried on; for example, pix = 2 * Width jumps to scan0 +
                    // 2 * Stride.
                    if (pix % bmp.Width == 0)
                    {
                        pixel = scan0 + (pix / bmp.Width) * data.Stride;
                    }
                    byte b = (*pixel);
                    byte g = (*(pixel + 1));
                    byte r = (*(pixel + 2));
                    // The luma weights sum to 1, so the result stays within 0..255. For example,
                    // r=200, g=100, b=50 gives 124.2, truncated to 124, which becomes white at the
                    // default threshold of 120.
                    byte wert = (byte)(0.299 * r + 0.587 * g + 0.114 * b);
                    if (wert >= schwelle)
                    {
                        wert = 255;
                    }
                    else
                    {
                        wert = 0;
                    }
                    *pixel++ = wert;
                    *pixel++ = wert;
                    *pixel++ = wert;
                }
                // The bitmap is changed in place, and the same instance is returned at the end.
                bmp.UnlockBits(data);
            }
            else
            {
                int width = bmp.Width;
                int height = bmp.Height;
                using (FastBitmap fastbmp = new FastBitmap(bmp))
                {
                    // Each call handles one row starting from its first pixel, so rows write to
                    // separate memory and can run at the same time without locking.
                    Action<int> processRow = j =>
                    {
                        FastBitmap24.PixelData* p = fastbmp.GetInitialPixelForRow(j);
                        for (int x = 0; x < width; x++)
                        {
                            byte wert = (byte)(0.299 * (*p).R + 0.587 * (*p).G + 0.114 * (*p).B);
                            if (wert >= schwelle)
                            {
                                wert = 255;
                            }
                            else
                            {
                                wert = 0;
                            }
                            (*p).R = wert;
                            (*p).G = wert;
                            (*p).B = wert;
                            p++;
                        }
                    };
                    // Parallel.For returns only after every row is done, so the FastBitmap is
                    // disposed only after all work has finished.
                    System.Threading.Tasks.Parallel.For(0, height, processRow);
                }
            }
            return bmp;
        }

        /// <summary>
        /// Filter speichern
        /// </summary>
        /// <param name="xml">übergebenes XML</param>
        public override void Save(MyXML xml)
        {
            // Writes a Filter element with the type string as an attribute and a Threshold child
            // element, which Load looks up by that name.
            xml.AddElement("Filter");
            xml.AddAttribute("Type", GetTypeString());
            xml.AddEndElement("Threshold", MyConvert.FromInt(Schwelle));
            xml.EndElement();
        }

        /// <summary>
        /// Filter laden
        /// </summary>
        /// <param name="node">übergebenes XML</param>
        public override void Load(XmlNode node)
        {
            XmlNodeList list = node.ChildNodes;
            Schwelle = (byte)MyConvert.ToInt(MyXML.FromList(list, "Threshold").InnerText);
            base.Load(node);
        }
    }
}
