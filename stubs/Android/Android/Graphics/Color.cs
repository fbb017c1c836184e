// Stands in for Android.Graphics.Color (Mono.Android): an ARGB colour that converts to its int value.
using System;
using System.Globalization;

namespace Android.Graphics
{
    public struct Color
    {
        readonly int _argb;

        public Color(int argb)
        {
            _argb = argb;
        }

        public Color(byte r, byte g, byte b, byte a)
        {
            _argb = (a << 24) | (r << 16) | (g << 8) | b;
        }

        public byte A => (byte)((_argb >> 24) & 0xff);
        public byte R => (byte)((_argb >> 16) & 0xff);
        public byte G => (byte)((_argb >> 8) & 0xff);
        public byte B => (byte)(_argb & 0xff);

        public static Color Transparent => new Color(0);
        public static Color White => new Color(unchecked((int)0xffffffff));
        public static Color Black => new Color(unchecked((int)0xff000000));

        public int ToArgb()
        {
            return _argb;
        }

        /// <summary>
        /// Reads #RRGGBB or #AARRGGBB, as android.graphics.Color.parseColor does.
        /// </summary>
        public static Color ParseColor(string colorString)
        {
            // Colour names such as red, which Android's parseColor accepts, throw here.
            if (colorString == null || !colorString.StartsWith("#") || (colorString.Length != 7 && colorString.Length != 9))
            {
                throw new ArgumentException("Unknown color");
            }

            var value = uint.Parse(colorString.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            if (colorString.Length == 7)
            {
                value |= 0xff000000;
            }

            return new Color(unchecked((int)value));
        }

        public static implicit operator int(Color color)
        {
            return color._argb;
        }

        public override string ToString()
        {
            return $"#{(uint)_argb:X8}";
        }
    }
}
