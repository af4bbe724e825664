/*
 * Holds one theme's color tables, fonts, border and scroll-bar sizes and vector icons as
 * deserialized data, and resolves short color keys into hex strings or Colors. GetColorValue
 * uppercases a key, splits off an optional shade number after "T", and picks the icon list or a
 * primary, highlight or secondary table by the key's first letter. GetColor then parses the chosen
 * hex through ColorHelper.
 */
using System.Drawing;
using System.Linq;

namespace Pelberia.Themes
{
    public enum ValueType
    {
        Thickness
    }

    public sealed class Theme
    {
        public string Name { get; set; }

        public ColorTable[] PrimaryColors { get; set; }

        public ColorTable[] SecondaryColors { get; set; }

        public ColorTable[] HighlightColors { get; set; }

        public FontStyle[] Fonts { get; set; }

        public ColorRamp[] IconsColors { get; set; }

        public double OpacityWhenDisabled { get; set; }

        public int BorderThicknessNormal { get; set; }

        public int BorderThicknessMouseOver { get; set; }

        public int BorderThicknessSelected { get; set; }

        public int BorderThicknessDisabled { get; set; }

        public int BorderThicknessDefaultNormal { get; set; }

        public int BorderThicknessDefaultMouseOver { get; set; }

        public int BorderThicknessDefaultSelected { get; set; }

        public int BorderThicknessDefaultDisabled { get; set; }

        public double CheckGlyphSize { get; set; }

        public double ScrollBarThumbSize { get; set; }

        public double ScrollBarSize { get; set; }

        public double ScrollBarSlimSize { get; set; }

        public VectorIcon[] VectorIcons { get; set; }

        public string[] RainbowPalette { get; set; }

        /// <summary>
        /// Separator between a palette key and its one-based shade number.
        /// </summary>
        private readonly string[] SecondaryKeyStart = new string[] { "T" };

        public override string ToString()
        {
            return Name;
        }

        public Color GetColor(string key) => ColorHelper.FromHexString(GetColorValue(key));

        /// <summary>
        /// Returns null when no icon has the key; a null VectorIcons array throws.
        /// </summary>
        public string GetVectorData(string key) => VectorIcons.FirstOrDefault(x => x.Key == key)?.Data;

        public string GetColorValue(string key)
        {
            // Matching below is case-sensitive against this uppercased key, so stored keys must be
            // uppercase to be found.
            key = key.ToUpper();
            // Example: "p1t2" becomes "P1T2" and splits into "P1" and "2", so shade 2 reads
            // Secondary[1]; "I3" looks up IconsColors directly.
            var parts = key.Split(SecondaryKeyStart, System.StringSplitOptions.RemoveEmptyEntries);
            var primaryKey = parts[0];

            //#Icons case

            if (parts[0].StartsWith("I", System.StringComparison.OrdinalIgnoreCase))
                return IconsColors.First(colorTable => colorTable.Key.Equals(primaryKey))
                                                        .Value;

            //#Palete case
            ColorTable palette = GetPalette(primaryKey).First(colorTable => colorTable.Key.Equals(primaryKey));

            //#Palette + order case
            if (parts.Length != 1)
                return palette.Secondary[int.Parse(parts[1]) - 1].Value;

            return palette.Value;
        }

        /// <summary>
        /// Picks a table by the key's first letter: P gives primary, H highlight and S secondary;
        /// any other letter yields null.
        /// </summary>
        private ColorTable[] GetPalette(string key)
        {
            if (key.StartsWith("P", System.StringComparison.OrdinalIgnoreCase))
                return PrimaryColors;
            if (key.StartsWith("H", System.StringComparison.OrdinalIgnoreCase))
                return HighlightColors;
            if (key.StartsWith("S", System.StringComparison.OrdinalIgnoreCase))
                return SecondaryColors;
            return null;
        }
    }
}
