using System.Drawing;

namespace LordaVo.BitmapHelper
{
    /// <summary>
    /// The box drawn behind a text output.
    /// </summary>
    public class BitmapHelper_TextBackground
    {
        public bool Withbackcol;

        public Color Backcolor = Color.White;

        /// <summary>
        /// Fills the box that the text takes in that font at pos.
        /// </summary>
        public void Draw(Graphics g, string text, PointF pos, Font font)
        {
            SizeF size = g.MeasureString(text, font);
            using (var brush = new SolidBrush(Backcolor))
            {
                g.FillRectangle(brush, pos.X, pos.Y, size.Width, size.Height);
            }
        }
    }
}
