using System.Drawing;

namespace LordaVo.BitmapHelper
{
    /// <summary>
    /// A transponder symbol: its number, its file and the bitmap loaded from it.
    /// </summary>
    public class Symbol_Bitmap
    {
        public int Sym_Nr;
        public string Filename;

        /// <summary>
        /// Always 32bpp ARGB, so the overlay alpha blends symbols without an alpha channel too;
        /// null when the file cannot be loaded.
        /// </summary>
        public Bitmap BMP;

        public Symbol_Bitmap(int nr, string filename)
        {
            Sym_Nr = nr;
            Filename = filename;
            try
            {
                using (Image image = Image.FromFile(filename))
                {
                    BMP = new Bitmap(image);
                }
            }
            catch
            {
                // BMP stays null, so Add_SymbolBitmap drops the symbol.
            }
        }
    }
}
