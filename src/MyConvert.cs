/*
 * Turns settings values into strings and back with the invariant culture, so a file written under
 * one locale reads back under another. Floats and doubles use the round-trip "R" format, which
 * parses back to the same value. Colours go through their ARGB integer, and fonts and points go
 * through ';'-joined fields.
 */
using System.Drawing;
using System.Globalization;

namespace LordaVo.IO
{
    /// <summary>
    /// Culture-invariant strings for settings; each To is the inverse of its From.
    /// </summary>
    public static class MyConvert
    {
        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        public static string FromInt(int value)
        {
            return value.ToString(Invariant);
        }

        public static int ToInt(string text)
        {
            return int.Parse(text, Invariant);
        }

        public static string FromFloat(float value)
        {
            return value.ToString("R", Invariant);
        }

        public static float ToFloat(string text)
        {
            return float.Parse(text, Invariant);
        }

        public static string FromDouble(double value)
        {
            return value.ToString("R", Invariant);
        }

        public static double ToDouble(string text)
        {
            return double.Parse(text, Invariant);
        }

        public static string FromBool(bool value)
        {
            return value.ToString(Invariant);
        }

        public static bool ToBool(string text)
        {
            // bool.Parse does not depend on culture and accepts "True" or "False" in any letter
            // case, which matches what FromBool writes.
            return bool.Parse(text);
        }

        /// <summary>
        /// The colour as its ARGB number, so alpha is kept.
        /// </summary>
        public static string FromColor(Color color)
        {
            return FromInt(color.ToArgb());
        }

        public static Color ToColor(string text)
        {
            // Color.Red, for example, is written as "-65536" and comes back as an unnamed colour,
            // so ToArgb matches but Color equality with Color.Red does not.
            return Color.FromArgb(ToInt(text));
        }

        /// <summary>
        /// Name;Size;Style;Unit, e.g. "DejaVu Sans;10;1;3" for 10pt bold.
        /// </summary>
        public static string FromFont(Font font)
        {
            return font.Name + ";" + FromFloat(font.Size) + ";" + FromInt((int)font.Style) + ";" + FromInt((int)font.Unit);
        }

        public static Font ToFont(string text)
        {
            string[] parts = text.Split(';');
            // Fields are taken by position, so a name holding ';' shifts them, and fewer than four
            // fields throws IndexOutOfRangeException.
            return new Font(parts[0], ToFloat(parts[1]), (FontStyle)ToInt(parts[2]), (GraphicsUnit)ToInt(parts[3]));
        }

        /// <summary>
        /// X;Y, e.g. "1.5;20".
        /// </summary>
        public static string FromPointF(PointF point)
        {
            return FromFloat(point.X) + ";" + FromFloat(point.Y);
        }

        public static PointF ToPointF(string text)
        {
            string[] parts = text.Split(';');
            // A text without ';', such as "1.5", throws IndexOutOfRangeException at parts[1].
            return new PointF(ToFloat(parts[0]), ToFloat(parts[1]));
        }
    }
}
