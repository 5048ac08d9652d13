/*
 * Draws a text output onto a white bitmap and checks where its text and optional background land.
 * It then saves a text output's settings inside an outer XML element and checks that a fresh
 * instance loads each of them back.
 */
using System.Drawing;
using System.IO;
using System.Xml;
using LordaVo.BitmapHelper;
using LordaVo.IO;
using Xunit;

namespace MyBitmap.Tests
{
    public class TextOutputTests
    {
        private static int Count(Bitmap bmp, Color color)
        {
            int count = 0;
            for (int y = 0; y < bmp.Height; y++)
                for (int x = 0; x < bmp.Width; x++)
                    if (bmp.GetPixel(x, y).ToArgb() == color.ToArgb()) count++;
            return count;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void DrawWritesTheTextOverItsBackground(bool withBackground)
        {
            var output = new BitmapHelper_TextOutput { TheText = "Hello", ThePos = new PointF(5, 5) };
            output.TheFont.FontColor = Color.Red;
            output.TheBackground.Withbackcol = withBackground;
            output.TheBackground.Backcolor = Color.Blue;
            Bitmap bmp = TestImages.Make(80, 40, (x, y) => Color.White);
            using (Graphics g = Graphics.FromImage(bmp))
                output.Draw(g);
            Assert.True(Count(bmp, Color.Red) > 0);
            // The text is placed at (5,5), so that pixel shows the background colour when one is
            // on and the white page when not, while (4,4) just outside must stay white.
            Assert.Equal(withBackground ? Color.Blue.ToArgb() : Color.White.ToArgb(), bmp.GetPixel(5, 5).ToArgb());
            Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(4, 4).ToArgb());
        }

        [Fact]
        public void SaveThenLoadGivesTheSameSettings()
        {
            var output = new BitmapHelper_TextOutput { TheText = "Hi", ThePos = new PointF(1.5f, 20), ThePosStr = "top left" };
            output.TheBackground.Withbackcol = true;
            output.TheBackground.Backcolor = Color.FromArgb(100, 1, 2, 3);
            output.TheFont.FontColor = Color.Green;
            output.TheFont.Font = new Font(FontFamily.GenericSerif, 20.5f, FontStyle.Bold);
            string file = Path.GetTempFileName();
            var xml = new MyXML(file);
            // Save writes inside an element opened here and closed by EndElement, and Load later
            // receives that outer element as the document root.
            xml.AddElement("Texts");
            output.Save(xml);
            xml.EndElement();
            xml.Close();
            var doc = new XmlDocument();
            doc.Load(file);

            var loaded = new BitmapHelper_TextOutput();
            loaded.Load(doc.DocumentElement);
            Assert.Equal("Hi", loaded.TheText);
            Assert.Equal(new PointF(1.5f, 20), loaded.ThePos);
            Assert.Equal("top left", loaded.ThePosStr);
            Assert.True(loaded.TheBackground.Withbackcol);
            // Colours are compared as ARGB values because Color equality also compares names, so a
            // named colour and its FromArgb copy are not equal; the alpha of 100 must survive as
            // well.
            Assert.Equal(output.TheBackground.Backcolor.ToArgb(), loaded.TheBackground.Backcolor.ToArgb());
            Assert.Equal(Color.Green.ToArgb(), loaded.TheFont.FontColor.ToArgb());
            Assert.Equal(output.TheFont.Font, loaded.TheFont.Font);
            File.Delete(file);
        }
    }
}
