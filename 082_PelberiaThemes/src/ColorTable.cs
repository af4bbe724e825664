/*
 * Named color entries, where a table extends an entry with secondary shades; both render as "key:
 * VALUE" text.
 */
using System.Linq;

namespace Pelberia.Themes
{
    public class ColorRamp
    {
        public string Key { get; set; }

        public string Value { get; set; }

        public override string ToString()
        {
            return Key + ": " + Value.ToUpper();
        }
    }

    public class ColorTable : ColorRamp
    {
        /// <summary>
        /// Shades are addressed one-based by Theme.GetColorValue, so "P1T2" reads index 1.
        /// </summary>
        public ColorRamp[] Secondary { get; set; }

        public override string ToString()
        {
            if (Secondary == null)
                return base.ToString();

            return base.ToString() + "\t" + string.Join(", ", Secondary.Select(s => s.Value.ToUpper()));
        }
    }
}
