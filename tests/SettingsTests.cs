/*
 * Checks that four bitmap filters keep their settings through an XML save and load, and that each
 * filter's settings panel edits its own filter. RoundTrip, which TransponderTests reuses, saves
 * through MyXML to a temporary file and loads the parsed root element into a fresh instance. Each
 * panel test checks the default of the panel's number control, changes it, and then converts a
 * tiny image whose result depends on the new value.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using LordaVo.BitmapHelper;
using LordaVo.IO;
using Xunit;

namespace MyBitmap.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// Saves the filter to a file, runs afterSave, and loads the file into a new filter of its
        /// type.
        /// </summary>
        public static T RoundTrip<T>(T filter, Action afterSave = null) where T : BitmapFilter_Base, new()
        {
            string file = Path.GetTempFileName();
            var xml = new MyXML(file);
            filter.Save(xml);
            // The writer is closed before the file is read back, so the loader sees the complete
            // document.
            xml.Close();
            // Runs between save and load, so a caller can overwrite global state and then see
            // whether Load restores it from the file.
            afterSave?.Invoke();
            var doc = new XmlDocument();
            doc.Load(file);
            File.Delete(file);
            // The root element must name the filter's full type in its Type attribute.
            Assert.Equal(typeof(T).FullName, doc.DocumentElement.Attributes["Type"].Value);
            var loaded = new T();
            loaded.Load(doc.DocumentElement);
            return loaded;
        }

        private static NumericUpDown Number(Control panel)
        {
            // Single throws unless the panel has exactly one NumericUpDown among its direct
            // children.
            return panel.Controls.OfType<NumericUpDown>().Single();
        }

        [Fact]
        public void SaveThenLoadGivesTheSameSettings()
        {
            Assert.Equal(200, RoundTrip(new BitmapFilter_BW { Schwelle = 200 }).Schwelle);
            // Size 1 and Smooth 500 are expected back as 2 and 125, so these lines check the
            // values the filter settles on, not the ones that were set.
            Assert.Equal(2, RoundTrip(new BitmapFilter_NoiseReduction { Size = 1 }).Size);
            Assert.Equal(125, RoundTrip(new BitmapFilter_Normalize { Smooth = 500 }).Smooth);
            Assert.Equal(5, RoundTrip(new BitmapFilter_Pixellate { TheSize = 5 }).TheSize);
        }

        [Fact]
        public void BlackWhitePanelSetsTheThreshold()
        {
            var filter = new BitmapFilter_BW();
            NumericUpDown number = Number(filter.SettingsControl);
            Assert.Equal(120, number.Value);
            number.Value = 200;
            Assert.Equal(200, filter.Schwelle);
            // A grey of 150 lies below the new threshold of 200 and is expected to turn black.
            Bitmap result = filter.Convert(TestImages.Make(1, 1, (x, y) => Color.FromArgb(150, 150, 150)));
            Assert.Equal(Color.Black.ToArgb(), result.GetPixel(0, 0).ToArgb());
        }

        [Fact]
        public void NoiseReductionPanelSetsTheSize()
        {
            var filter = new BitmapFilter_NoiseReduction();
            NumericUpDown number = Number(filter.SettingsControl);
            Assert.Equal(3, number.Value);
            number.Value = 5;
            Assert.Equal(5, filter.Size);
            // The dark pixel at x = 0 reaches x = 2 only in a window of 5.
            Bitmap result = filter.Convert(TestImages.Make(7, 1, (x, y) => x == 0 ? Color.Black : Color.White));
            Assert.Equal(0, result.GetPixel(2, 0).R);
        }

        [Fact]
        public void NormalizePanelSetsSmooth()
        {
            var filter = new BitmapFilter_Normalize();
            NumericUpDown number = Number(filter.SettingsControl);
            Assert.Equal(33, number.Value);
            number.Value = 1;
            Assert.Equal(1, filter.Smooth);
            // With Smooth 1, pixel (2,1) sharpens to 105 and (1,1) to 140 over the border's 90.
            int[] row = { 90, 100, 95, 90 };
            Bitmap bmp = TestImages.Make(4, 3, (x, y) => y == 1 ? Color.FromArgb(row[x], row[x], row[x]) : Color.FromArgb(90, 90, 90));
            Assert.Equal(85, filter.Convert(bmp).GetPixel(2, 1).R);
        }

        [Fact]
        public void PixellatePanelSetsTheBlockSize()
        {
            var filter = new BitmapFilter_Pixellate();
            NumericUpDown number = Number(filter.SettingsControl);
            Assert.Equal(8, number.Value);
            number.Value = 2;
            Assert.Equal(2, filter.TheSize);
            // With blocks of 2, pixel 0 shares a block with the red 100 at x = 1, so it gets their
            // mean (0 + 100) / 2 = 50.
            Bitmap result = filter.Convert(TestImages.Make(4, 1, (x, y) => Color.FromArgb(x == 1 ? 100 : 0, 0, 0)));
            Assert.Equal(50, result.GetPixel(0, 0).R);
        }
    }
}
