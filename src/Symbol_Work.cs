using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

namespace LordaVo.BitmapHelper
{
    /// <summary>
    /// Holds the numbers of the symbols to show now, and draws those symbols.
    /// </summary>
    public static class Symbol_Work
    {
        /// <summary>
        /// Replaced whole by TCP_Client for each line the server sends.
        /// </summary>
        public static HashSet<int> Shown = new HashSet<int>();

        /// <summary>
        /// Draws the shown symbols of the list in list order, left to right from the top-left
        /// corner.
        /// </summary>
        public static void Draw(List<Symbol_Bitmap> symbols, Graphics g, ImageAttributes attributes)
        {
            HashSet<int> shown = Shown;
            int x = 0;
            foreach (Symbol_Bitmap symbol in symbols)
            {
                if (!shown.Contains(symbol.Sym_Nr)) continue;
                int width = symbol.BMP.Width;
                int height = symbol.BMP.Height;
                g.DrawImage(symbol.BMP, new Rectangle(x, 0, width, height), 0, 0, width, height, GraphicsUnit.Pixel, attributes);
                x += width;
            }
        }
    }
}
