/*
 * Opens a window for one filter chosen by name on the command line. The filter type is found by
 * reflection in the assembly that holds BitmapFilter_Base and is created with its parameterless
 * constructor, and the image is loaded from the second argument. The window stacks the filter's
 * settings panel, an Apply button and a zoomed preview. Each click runs the filter on Copy.CC of
 * the input and shows the result, and saves it when a third argument was given.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LordaVo.BitmapHelper;

namespace LordaVo.MyBitmap.Example
{
    /// <summary>
    /// Shows a filter's settings panel and an Apply button that filters a copy of the input.
    /// Usage: Example.exe FilterClass input [output.png]
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the thread that runs the form.
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: Example.exe FilterClass input [output.png]");
                return 1;
            }
            // By name, since some filters are internal.
            Type type = typeof(BitmapFilter_Base).Assembly.GetType("LordaVo.BitmapHelper." + args[0], true);
            // Throws when the type has no public parameterless constructor or does not derive from
            // BitmapFilter_Base.
            var filter = (BitmapFilter_Base)Activator.CreateInstance(type);
            var input = new Bitmap(args[1]);
            string output = args.Length > 2 ? args[2] : null;

            var layout = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, WrapContents = false, Dock = DockStyle.Fill, AutoScroll = true };
            if (filter.SettingsControl != null) layout.Controls.Add(filter.SettingsControl);
            var apply = new Button { Text = "Apply" };
            var picture = new PictureBox { Size = new Size(600, 400), SizeMode = PictureBoxSizeMode.Zoom };
            apply.Click += (sender, e) =>
            {
                Bitmap result = filter.Convert(Copy.CC(input));
                picture.Image = result;
                if (output != null) new BitmapFilter_ColorDepth().SaveAs24bpp(result, output);
            };
            layout.Controls.Add(apply);
            layout.Controls.Add(picture);

            var form = new Form { Text = filter.Name, Size = new Size(640, 600) };
            form.Controls.Add(layout);
            // Blocks until the form is closed, so 0 is returned only after that.
            Application.Run(form);
            return 0;
        }
    }
}
