using UnityEngine;

namespace Pelberia.Common
{
    public static class ColorExtensions
    {
        /// <summary>Whether the colours are the same to within what a colour field can show (1/255 a channel).</summary>
        public static bool Compare(this Color color, Color other)
        {
            return ((Color32)color).Compare((Color32)other);
        }

        public static bool Compare(this Color32 color, Color32 other)
        {
            return color.r == other.r && color.g == other.g && color.b == other.b && color.a == other.a;
        }
    }
}
