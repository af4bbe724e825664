/*
 * Turns a preset border style into tooltip text that spells out the parsed color channels and the
 * thickness.
 */
using System.Drawing;

namespace Pelberia.Controls.ViewModels
{
    public class PresetStyleViewModel
    {
        public string BorderColor { get; set; }

        public ushort BorderThickness { get; set; }

        public string ToolTip
        {
            get
            {
                // A thickness of zero yields "None", whatever the color.
                if (BorderThickness != 0)
                {
                    return $"{GetColorDescription(BorderColor)}, Thickness: {BorderThickness}";
                }
                return "None";
            }
        }

        /// <summary>
        /// Parses HTML-style color strings with ColorTranslator; for example, "Red" gives "Red:
        /// 255, Green: 0, Blue: 0, Opacity: 100%". Unparseable strings come back unchanged, and
        /// null gives "".
        /// </summary>
        public static string GetColorDescription(string colorString)
        {
            if (!string.IsNullOrEmpty(colorString))
            {
                try
                {
                    Color color = ColorTranslator.FromHtml(colorString);
                    return ($"Red: {color.R}, Green: {color.G}, Blue: {color.B}, Opacity: {GetAlphaPercentage(color.A)}");
                }
                catch
                {
                    return colorString ?? "";
                }
            }
            else
            {
                return colorString ?? "";
            }
        }

        private static string GetAlphaPercentage(byte alpha)
        {
            // Scales alpha from 0–255 to a whole percent; for example, 255 gives "100%".
            return (alpha / 255.0 * 100).ToString("0.") + "%";
        }
    }
}
