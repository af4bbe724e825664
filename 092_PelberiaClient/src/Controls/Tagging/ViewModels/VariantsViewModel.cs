/*
 * Supplies static palettes and style presets for tagging controls. It holds ten hue sets of five
 * hex colors each, used to test whether a color is predefined. It also builds outline presets by
 * combining two outline colors, three thicknesses and four opacities through ColorWithOpacity.
 * Text sizes and font family names are exposed as lists.
 */
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Controls.ViewModels;
using SkiaSharp;

namespace Pelberia.Client.Controls.Tagging.ViewModels;

public class VariantsViewModel
{
    private static IEnumerable<string> HueSet1 = ["#9E89C0", "#7B6EB8", "#66499D", "#543D98", "#362F8A"];
    private static IEnumerable<string> HueSet2 = ["#8CAEDB", "#5881C1", "#3374BA", "#2A66B1", "#15499E"];
    private static IEnumerable<string> HueSet3 = ["#71CDDD", "#64C9D7", "#00BCD4", "#0097A7", "#006064"];
    private static IEnumerable<string> HueSet4 = ["#89D0C2", "#53C2B9", "#35AFA3", "#009688", "#00796B"];
    private static IEnumerable<string> HueSet5 = ["#85D2A1", "#72C48D", "#4CAF50", "#388E3C", "#1E5F30"];
    private static IEnumerable<string> HueSet6 = ["#C5D589", "#B8D54B", "#8BC34A", "#689F38", "#356A34"];
    private static IEnumerable<string> HueSet7 = ["#FFE57F", "#FFD740", "#FFC107", "#F99F1B", "#F37021"];
    private static IEnumerable<string> HueSet8 = ["#F58980", "#F05455", "#F44336", "#D32F2F", "#B71C1C"];
    private static IEnumerable<string> HueSet9 = ["#F280AA", "#EF4581", "#E91E61", "#C2185B", "#880E4F"];
    private static IEnumerable<string> HueSet10 = ["#BEBEBE", "#9E9E9E", "#7F7F7F", "#5F5F5F", "#333333"];

    private static IEnumerable<string> OutlineColors = ["#FFFFFF", "#000000"];

    private static IEnumerable<ushort> OutlineThicknesses = [1, 3, 5];

    private static IEnumerable<float> OutlineOpacities = [0.25F, 0.5F, 0.75F, 1.0F];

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

    /// <summary>
    /// Matching is ordinal and case-insensitive across every hue set, so "#9e89c0" counts as
    /// predefined; an alpha-prefixed string such as "#FF9E89C0" does not.
    /// </summary>
    public static bool IsPredefinedColor(string color) =>
        HueSets.Any(x => x.Any(predefinedColor =>
                predefinedColor.Equals(color, StringComparison.OrdinalIgnoreCase)));

    /// <summary>
    /// SKColor.ToString yields "#AARRGGBB", and [3..] drops the '#' and the alpha pair, so alpha is
    /// ignored: "#809E89C0" becomes "#9E89C0" and matches.
    /// </summary>
    public static bool IsPredefinedColor(SKColor color) => IsPredefinedColor("#" + color.ToString()[3..]);


    public static IEnumerable<IEnumerable<PresetStyleViewModel>> AllPresetStyleSets
    {
        get
        {
            // The first set holds a single preset with zero thickness.
            yield return [new() { BorderColor = "#FFFFFFFF", BorderThickness = 0 }];

            foreach (var color in OutlineColors)
            {
                foreach (var thickness in OutlineThicknesses)
                {
                    // Each color and thickness pair yields one list of four presets, giving 2 × 3
                    // = 6 lists after the first. Opacity is truncated to a byte: 0.25 gives
                    // (int)63.75 = 63 = "3F", 0.75 gives 191 = "BF", and 1.0 gives "FF".
                    var pvms = OutlineOpacities
                        .Select(opacity => new PresetStyleViewModel
                        {
                            BorderColor = ColorWithOpacity(color, ((int)(opacity * 255)).ToString("X2")),
                            BorderThickness = thickness
                        }).ToList();
                    yield return pvms;
                }
            }
        }
    }

    /// <summary>
    /// Combines a color in #RRGGBB format with an opacity value in AA format to produce a 9-char color string of #AARRGGBB.
    /// </summary>
    private static string ColorWithOpacity(string colorRRGGBB, string opacityAA)
    {
        // Only the string lengths are checked, not the characters; "#FFF" or an alpha pair like
        // "3" throws.
        if (colorRRGGBB.Length != 7 || opacityAA.Length != 2)
        {
            throw new ArgumentException("Color must be in #RRGGBB format and opacity in AA format.");
        }
        // The alpha pair goes right after '#': "#000000" with "3F" gives "#3F000000".
        return $"#{opacityAA}{colorRRGGBB[1..]}";
    }

    public static IEnumerable<ushort> TextSizesAvailable { get; } = [6, 8, 9, 10, 11, 12, 14, 16, 18, 20, 22, 24, 26, 28, 30, 32, 36, 48, 72, 96];

    public static readonly string DefaultFont = "Helvetica";
    public static IEnumerable<string> TextFontsAvailable { get; } = ShapeTextConfigurationFontReplacer.SupportedFamilyNamesList;
}
