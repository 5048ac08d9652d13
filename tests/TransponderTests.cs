/*
 * Exercises the transponder filter, which overlays symbol bitmaps chosen by numbers that a TCP
 * server sends. The overlay test runs its own loopback listener as that server, reached through
 * the static TCP_Client address and port; each line it writes lists symbol numbers separated by
 * semicolons. Shows polls Convert on white frames until the overlay changes. The other tests
 * round-trip the settings and symbol list through SettingsTests.RoundTrip and drive the settings
 * panel's controls.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using LordaVo.BitmapHelper;
using Xunit;

namespace MyBitmap.Tests
{
    public class TransponderTests
    {
        /// <summary>
        /// A 4 x 4 symbol saved as a PNG without an alpha channel.
        /// </summary>
        private static string SymbolFile(Color color)
        {
            string file = Path.GetTempFileName();
            TestImages.Make(4, 4, (x, y) => color).Save(file, ImageFormat.Png);
            return file;
        }

        private static bool Near(Color expected, Color actual)
        {
            // Allows 2 per channel, so rounding in the alpha blend, such as 127.5 becoming 127 or
            // 128, still matches.
            return Math.Abs(expected.R - actual.R) <= 2 && Math.Abs(expected.G - actual.G) <= 2 && Math.Abs(expected.B - actual.B) <= 2;
        }

        /// <summary>
        /// Converts white frames until pixel (x, 0) shows the expected colour, or five seconds pass.
        /// </summary>
        private static bool Shows(BitmapFilter_Transponder filter, int x, Color expected)
        {
            // Fifty tries 100 ms apart give a server message about five seconds to take effect.
            for (int i = 0; i < 50; i++)
            {
                if (Near(expected, filter.Convert(TestImages.Make(12, 4, (px, py) => Color.White)).GetPixel(x, 0))) return true;
                Thread.Sleep(100);
            }
            return false;
        }

        [Fact]
        public async Task OverlayDrawsTheSymbolsTheServerSends()
        {
            // Port 0 lets the system pick a free port, which is read back below.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            TCP_Client.SERVER_IP = "127.0.0.1";
            TCP_Client.PORT = ((IPEndPoint)listener.LocalEndpoint).Port;
            var filter = new BitmapFilter_Transponder { OverlayAlpha = 0.5f };
            filter.Add_SymbolBitmap(1, SymbolFile(Color.Red));
            filter.Add_SymbolBitmap(2, SymbolFile(Color.Blue));
            // A missing file is expected not to be added, which leaves two symbols.
            filter.Add_SymbolBitmap(3, "missing.png");
            Assert.Equal(2, filter.Symbol_bitmaps.Count);

            // This first conversion comes before the accept, which only completes once the
            // filter's client has connected.
            filter.Convert(new Bitmap(1, 1));
            using (TcpClient server = await listener.AcceptTcpClientAsync())
            using (var writer = new StreamWriter(server.GetStream()) { AutoFlush = true })
            {
                writer.WriteLine("1");
                // Red symbol 1 at alpha 0.5 over white gives (255, 127.5, 127.5), near (255, 128,
                // 128); the 4 x 4 symbol covers x 0 to 3, so x = 4 stays white.
                Assert.True(Shows(filter, 0, Color.FromArgb(255, 128, 128)));
                Assert.True(Shows(filter, 4, Color.White));
                writer.WriteLine("1;2");
                // With "1;2", symbol 2 is expected right of symbol 1 from x = 4, blue blended to
                // about (128, 128, 255).
                Assert.True(Shows(filter, 4, Color.FromArgb(128, 128, 255)));
                writer.WriteLine("");
                // An empty line clears the overlay.
                Assert.True(Shows(filter, 0, Color.White));
            }
            listener.Stop();
        }

        [Fact]
        public void SaveThenLoadGivesBackListAndSettings()
        {
            string list = Path.GetTempFileName();
            var filter = new BitmapFilter_Transponder { OverlayAlpha = 0.25f };
            filter.Add_SymbolBitmap(1, SymbolFile(Color.Red));
            filter.Add_SymbolBitmap(2, SymbolFile(Color.Blue));
            filter.SaveList(list);
            filter.ListFilename = list;
            TCP_Client.SERVER_IP = "127.0.0.2";
            TCP_Client.PORT = 6001;

            var loaded = SettingsTests.RoundTrip(filter, () =>
            {
                TCP_Client.SERVER_IP = "127.0.0.1";
                TCP_Client.PORT = 1;
            });
            // The address and port that were changed after saving come back as saved, so Load
            // writes them into the static TCP_Client fields.
            Assert.Equal("127.0.0.2", TCP_Client.SERVER_IP);
            Assert.Equal(6001, TCP_Client.PORT);
            Assert.Equal(0.25f, loaded.OverlayAlpha);
            Assert.Equal(list, loaded.ListFilename);
            // Symbols are compared in order as number-plus-file strings.
            Assert.Equal(filter.Symbol_bitmaps.Select(s => s.Sym_Nr + s.Filename), loaded.Symbol_bitmaps.Select(s => s.Sym_Nr + s.Filename));
        }

        [Fact]
        public void PanelEditsAlphaAndSymbols()
        {
            var filter = new BitmapFilter_Transponder();
            using (var form = new Form())
            {
                Control panel = filter.SettingsControl;
                // The panel sits on a shown form, so its controls have window handles while the
                // test drives them.
                form.Controls.Add(panel);
                form.Show();
                panel.Controls.OfType<NumericUpDown>().First().Value = 0.5m;
                Assert.Equal(0.5f, filter.OverlayAlpha);
                // The second text box takes the symbol file, and the new symbol is expected to get
                // number 1.
                panel.Controls.OfType<TextBox>().ElementAt(1).Text = SymbolFile(Color.Red);
                panel.Controls.OfType<Button>().First(b => b.Text == "Add symbol").PerformClick();
                Assert.Equal(1, filter.Symbol_bitmaps.Single().Sym_Nr);
                Assert.Single(panel.Controls.OfType<ListBox>().Single().Items);
                panel.Controls.OfType<Button>().First(b => b.Text == "Remove symbol").PerformClick();
                Assert.Empty(filter.Symbol_bitmaps);
            }
        }
    }
}
