/*
 * Builds the transponder filter's settings panel: overlay alpha, the server address and port, and
 * the filter's symbols with rows to add, remove, load and save them. IP and port are written into
 * static TCP_Client fields, so they are not tied to this filter instance. Each button that changes
 * the symbol set calls ShowSymbols afterwards, because the list box is only rebuilt by that call.
 */
using System.Windows.Forms;

namespace LordaVo.BitmapHelper.Controls
{
    public class Control_Transponder : Control_Base
    {
        private readonly BitmapFilter_Transponder m_Filter;
        private readonly ListBox m_Symbols;

        public Control_Transponder(BitmapFilter_Transponder filter)
        {
            m_Filter = filter;
            // DecimalPlaces is set on the returned control so that fractions between 0 and 1 show,
            // while the arrows still step by the default increment of 1.
            AddNumber("Overlay alpha", 0, 1, (decimal)filter.OverlayAlpha, value => filter.OverlayAlpha = (float)value).DecimalPlaces = 2;
            TextBox ip = AddRow("Server IP", new TextBox { Text = TCP_Client.SERVER_IP });
            ip.TextChanged += (sender, e) => TCP_Client.SERVER_IP = ip.Text;
            AddNumber("Port", 1, 65535, TCP_Client.PORT, value => TCP_Client.PORT = (int)value);
            m_Symbols = AddRow("Symbols", new ListBox { Height = 80 });
            NumericUpDown number = AddRow("Symbol number", new NumericUpDown { Maximum = int.MaxValue, Value = 1 });
            TextBox file = AddRow("Symbol file", new TextBox());
            // The number and file are read at click time, so the row values current at that moment
            // are used.
            AddRow("", new Button { Text = "Add symbol" }).Click += (sender, e) =>
            {
                filter.Add_SymbolBitmap((int)number.Value, file.Text);
                ShowSymbols();
            };
            AddRow("", new Button { Text = "Remove symbol" }).Click += (sender, e) =>
            {
                filter.Remove_SymbolBitmap((int)number.Value, file.Text);
                ShowSymbols();
            };
            TextBox list = AddRow("List file", new TextBox { Text = filter.ListFilename });
            AddRow("", new Button { Text = "Load list" }).Click += (sender, e) =>
            {
                filter.LoadList(list.Text);
                ShowSymbols();
            };
            AddRow("", new Button { Text = "Save list" }).Click += (sender, e) => filter.SaveList(list.Text);
            // Shows the symbols the filter already holds when the panel is built.
            ShowSymbols();
        }

        private void ShowSymbols()
        {
            // Clearing first keeps repeated calls from listing a symbol twice.
            m_Symbols.Items.Clear();
            foreach (Symbol_Bitmap symbol in m_Filter.Symbol_bitmaps)
            {
                m_Symbols.Items.Add(symbol.Sym_Nr + ": " + symbol.Filename);
            }
        }
    }
}
