/*
 * Holds static option lists for styling pickers: color palettes, outline thicknesses, text sizes
 * and fonts. Ten private five-color hue sets are exposed as separate groups by HueSets and
 * flattened into one list by VerticalHueSets. The achromatic list can be prefixed with a settable
 * team color. Several getters build a new array or enumerate lazily, so each read produces a fresh
 * sequence.
 */
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Controls.ViewModels
{
    public static class VariantsViewModel
    {
        /// <summary>
        /// Concatenates the hue sets in HueSets order into 50 entries, the five of set 1 first,
        /// then set 2, and so on; ToList runs again on every read.
        /// </summary>
        public static IEnumerable<string> VerticalHueSets
            => HueSets.SelectMany(h => h).ToList();

        /// <summary>
        /// Shared by every caller of this static class; a null, empty or whitespace value leaves it
        /// out of the list below.
        /// </summary>
        public static string CurrentTeamColor { get; set; }

        public static IEnumerable<string> AchromaticColorsWithTransparentAndWithCurrentTeamList
        {
            get
            {
                // This is checked on each enumeration, so a color set later shows up on the next
                // read. With a team color set, the list is that color followed by Transparent,
                // White and Black.
                if (!string.IsNullOrWhiteSpace(CurrentTeamColor))
                {
                    yield return CurrentTeamColor;
                }

                foreach (var color in AchromaticColorsWithTransparentList)
                {
                    yield return color;
                }
            }
        }

        public static IEnumerable<string> AchromaticColorsWithTransparentList
            => new[] { "Transparent", "White", "Black" };

        public static IEnumerable<string> AchromaticColorsCanvasColorList
            => new[] { "White", "#F0F0F0", "Black", "#121418" };


        /// <summary>
        /// The yield order here fixes the order of the colors in VerticalHueSets.
        /// </summary>
        public static IEnumerable<IEnumerable<string>> HueSets
        {
            get
            {
                yield return HueSet1;
                yield return HueSet2;
                yield return HueSet3;
                yield return HueSet4;
                yield return HueSet5;
                yield return HueSet6;
                yield return HueSet7;
                yield return HueSet8;
                yield return HueSet9;
                yield return HueSet10;
            }
        }

        public static IEnumerable<ushort> ThickerOutlinesAvailable { get; } = new ushort[] { 2, 3, 4, 5, 6, 8, 10, 12, 14, 16, 18 };
        public static IEnumerable<ushort> TextSizesAvailable { get; } = new ushort[] { 6, 8, 9, 10, 11, 12, 14, 16, 18, 20, 22, 24, 26, 28, 30, 32, 36, 48, 72, 96 };
        public static IEnumerable<string> TextFontsAvailable { get; } = new[] { "Arial", "Helvetica", "Times New Roman", "Courier New" };
        /// <summary>
        /// Static initializers run in textual order, so TextFontsAvailable must stay declared above
        /// this line or it would still be null here. Skip(1).First() picks the second font,
        /// "Helvetica".
        /// </summary>
        public static readonly string DefaultFont = TextFontsAvailable.Skip(1).First();

        private static readonly IEnumerable<string> HueSet1 = new[] { "#9E89C0", "#7B6EB8", "#66499D", "#543D98", "#362F8A" };
        private static readonly IEnumerable<string> HueSet2 = new[] { "#8CAEDB", "#5881C1", "#3374BA", "#2A66B1", "#15499E" };
        private static readonly IEnumerable<string> HueSet3 = new[] { "#71CDDD", "#64C9D7", "#00BCD4", "#0097A7", "#006064" };
        private static readonly IEnumerable<string> HueSet4 = new[] { "#89D0C2", "#53C2B9", "#35AFA3", "#009688", "#00796B" };
        private static readonly IEnumerable<string> HueSet5 = new[] { "#85D2A1", "#72C48D", "#4CAF50", "#388E3C", "#1E5F30" };
        private static readonly IEnumerable<string> HueSet6 = new[] { "#C5D589", "#B8D54B", "#8BC34A", "#689F38", "#356A34" };
        private static readonly IEnumerable<string> HueSet7 = new[] { "#FFE57F", "#FFD740", "#FFC107", "#F99F1B", "#F37021" };
        private static readonly IEnumerable<string> HueSet8 = new[] { "#F58980", "#F05455", "#F44336", "#D32F2F", "#B71C1C" };
        private static readonly IEnumerable<string> HueSet9 = new[] { "#F280AA", "#EF4581", "#E91E61", "#C2185B", "#880E4F" };
        private static readonly IEnumerable<string> HueSet10 = new[] { "#BEBEBE", "#9E9E9E", "#7F7F7F", "#5F5F5F", "#333333" };
    }
}
