/*
 * Sharpens a grayscale copy of the input and stretches the result to the full output range. Each
 * interior pixel becomes its gray value plus Smooth times the summed differences to its four
 * direct neighbours; border pixels keep their gray value. The minimum and maximum results are
 * tracked in the same pass. These values, together with the double array, go to
 * ImageOperations.Normalise, whose bitmap is returned. Smooth is clamped to 1..125 and is saved to
 * and loaded from XML.
 */
#region

using System;
using System.Drawing;
using System.Xml;
using LordaVo.BitmapHelper.Controls;
using LordaVo.IO;
using LordaVo.MyBitmap.Properties;

#endregion

namespace LordaVo.BitmapHelper
{
    public class BitmapFilter_Normalize : BitmapFilter_Base
    {
        private readonly BitmapFilter_Grayscale m_GrayFilter = new BitmapFilter_Grayscale();
        /// <summary>
        /// Shared helper for locking, pixel access and normalising, so Convert reassigns its bitmap
        /// on each call.
        /// </summary>
        private readonly ImageOperations op = new ImageOperations();
        /// <summary>
        /// Field default of 33; the clamping setter is not involved here.
        /// </summary>
        private double m_smooth = 33.0;

        public BitmapFilter_Normalize()
        {
            Name = Resources.txt_normalisieren;
        }

        /// <summary>
        /// Created once on first access and reused afterwards.
        /// </summary>
        public override Control_Base SettingsControl
        {
            get
            {
                if (m_SettingsControl == null)
                    m_SettingsControl = new Control_Normalize(this);
                return m_SettingsControl;
            }
        }

        /// <summary>
        /// Clamps any assigned value into 1..125, e.g. 0.5 becomes 1 and 200 becomes 125.
        /// </summary>
        public double Smooth
        {
            get { return m_smooth; }
            set
            {
                m_smooth = value;
                if (m_smooth < 1)
                {
                    m_smooth = 1;
                }
                if (m_smooth > 125)
                {
                    m_smooth = 125;
                }
            }
        }

        public override Bitmap Convert(Bitmap bmp)
        {
            Bitmap source = m_GrayFilter.Convert(Copy.CC(bmp));
            // Read once so the whole pass uses a single factor.
            double s = m_smooth;
            op.Bitmap = source;
            Point imageSize = op.PixelSize;
            // Indexed [x, y], matching the order used in the loops below.
            var output = new double[imageSize.X, imageSize.Y];

            // The first pixel seeds both min and max, so the range is correct even when every
            // result is negative.
            bool firstColor = true;
            double min = 0, max = 0;
            op.LockBitmap();
            unsafe
            {
                // compute the sharpened intensities and find the minimum and maximum
                for (int i = 0; i < imageSize.Y; i++)
                {
                    ImageOperations.PixelData* ptr = op.PixelAt(0, i);
                    for (int j = 0; j < imageSize.X; j++)
                    {
                        // Border pixels fall through with their plain gray value.
                        double res = (*ptr).gray;

                        if (j > 0 && i > 0 && j < imageSize.X - 1 &&
                            i < imageSize.Y - 1)
                        {
                            byte center = (*ptr).gray;
                            byte bottom = (*op.PixelAt(j, i + 1)).gray;
                            byte right = (*op.PixelAt(j + 1, i)).gray;
                            byte left = (*op.PixelAt(j - 1, i)).gray;
                            byte top = (*op.PixelAt(j, i - 1)).gray;
                            double diffTop = center - top;
                            double diffBottom = center - bottom;
                            double diffLeft = center - left;
                            double diffRight = center - right;
                            // Example: centre 100 with top 90, bottom 90, left 110 and right 100
                            // gives differences 10, 10, -10 and 0, summing to 10; with s 33 the
                            // result is 430. It lies outside 0..255, hence the double array and
                            // the later normalising.
                            res = center + s*(diffLeft + diffRight + diffBottom + diffTop);
                        }
                        output[j, i] = res;

                        // After seeding, a value below min cannot also be above max, so the
                        // else-if chain misses no update.
                        if (firstColor)
                        {
                            min = max = res;
                            firstColor = false;
                        }
                        else if (res < min)
                        {
                            min = res;
                        }
                        else if (res > max)
                        {
                            max = res;
                        }
                        // The row pointer walks pixel by pixel, while neighbours are fetched
                        // through PixelAt.
                        ptr++;
                    }
                }
            }
            // Unlocked before the grayscale copy is disposed; Normalise works only from the double
            // array and the range.
            op.UnlockBitmap();

            source.Dispose();
            return op.Normalise(output, min, max);
        }

        public override void Save(MyXML xml)
        {
            xml.AddElement("Filter");
            xml.AddAttribute("Type", GetTypeString());
            // Smooth is written as a child element, which Load later reads by that name.
            xml.AddEndElement("Smooth", MyConvert.FromDouble(Smooth));
            xml.EndElement();
        }

        public override void Load(XmlNode node)
        {
            XmlNodeList childs = node.ChildNodes;
            // Goes through the setter, so an out-of-range value in the file is clamped.
            Smooth = MyConvert.ToDouble(MyXML.FromList(childs, "Smooth").InnerText);
            base.Load(node);
        }
    }
}
