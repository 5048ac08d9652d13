/*
 * Holds the font and colour of a text output and draws a string with them, using a brush that is
 * created for each call and disposed after it.
 */
using System.Drawing;

namespace LordaVo.BitmapHelper
{
    /// <summary>
    /// Font and colour of a text output.
    /// </summary>
    public class BitmapHelper_Font
    {
        public Font Font = new Font(FontFamily.GenericSansSerif, 12);

        public Color FontColor = Color.Black;

        public void Draw(Graphics g, string text, PointF pos)
        {
            using (var brush = new SolidBrush(FontColor))
            {
                g.DrawString(text, Font, brush, pos);
            }
        }
    }
}
