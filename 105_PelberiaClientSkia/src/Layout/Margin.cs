/*
 * Holds four fixed edge insets and builds them from one, two or four numbers, either directly or
 * from comma-separated text. Every instance is immutable once constructed.
 */
using System.Linq;

namespace Pelberia.Client.Skia.Layout
{
    public class Margin
    {
        /// <summary>
        /// Leaves all four edges at the float default of zero, which None relies on.
        /// </summary>
        private Margin()
        {
        }

        public Margin(float all)
        {
            Top = Bottom = Left = Right = all;
        }

        /// <summary>
        /// Horizontal sets Left and Right, and vertical sets Top and Bottom, so Margin(8, 4) gives
        /// 8, 4, 8, 4.
        /// </summary>
        public Margin(float horizontal, float vertical)
        {
            Left = Right = horizontal;
            Top = Bottom = vertical;
        }

        public Margin(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public float Left { get; }
        public float Top { get; }
        public float Right { get; }
        public float Bottom { get; }

        /// <summary>
        /// Each comma-separated part is trimmed and parsed with float.Parse. One value fills all
        /// edges. Two or three values give left and top, mirrored to right and bottom, so any third
        /// value is unused. Four values map in the order left, top, right, bottom. For example, "8,
        /// 4" gives Left 8, Top 4, Right 8, Bottom 4.
        /// </summary>
        public static Margin Parse(string value)
        {
            float[] c = value.Split(',').Select(x => x.Trim()).Select(float.Parse).ToArray();

            if (c.Length < 1)
            {
                c = new float[] { 0, 0, 0, 0 };
            }

            if (c.Length < 2)
            {
                c = new float[] { c[0], c[0], c[0], c[0] };
            }

            if (c.Length < 4)
            {
                c = new float[] { c[0], c[1], c[0], c[1] };
            }

            return new Margin(c[0], c[1], c[2], c[3]);
        }

        /// <summary>
        /// Returns a new zero instance on each access.
        /// </summary>
        public static Margin None => new Margin();
    }
}
