/*
 * Parses a hex color string such as "#RRGGBB" or "#AARRGGBB" into a Color.
 */
using System;
using System.Drawing;

namespace Pelberia.Themes
{
    public static class ColorHelper
    {
        public static Color FromHexString(string hexValue)
        {
            var hex = hexValue.Replace("#", "");

            byte a = 255;
            // Eight digits mean a leading alpha pair, so "80FF0000" gives alpha 128 and red 255;
            // six digits stay fully opaque.
            if (hex.Length == 8)
            {
                a = Convert.ToByte(hex[..2], 16);
                hex = hex[2..];
            }

            var r = Convert.ToByte(hex[..2], 16);
            var g = Convert.ToByte(hex.Substring(2, 2), 16);
            var b = Convert.ToByte(hex.Substring(4, 2), 16);
            return Color.FromArgb(a, r, g, b);
        }
    }
}
