/*
 * Keeps exactly SlotCount colour strings, filling gaps with DefaultColor. NormalizeColors pads or
 * truncates any input to five entries, MergeColors lays non-empty incoming entries over normalized
 * existing ones, and Clone copies the list so instances never share it.
 */
using Newtonsoft.Json;

namespace Pelberia.Editor.Model.Configuration;

public class CustomColorsOptions : OptionsBase<CustomColorsOptions> {
    public const int SlotCount = 5;
    public const string DefaultColor = "#808080";

    public CustomColorsOptions() {
        Colors = CreateDefaultColors();
    }

    /// <summary>
    /// Replace makes Json.NET assign a new list rather than append to the five defaults the
    /// constructor already placed in Colors, which would otherwise yield ten entries.
    /// </summary>
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include, ObjectCreationHandling = ObjectCreationHandling.Replace)]
    public List<string> Colors { get; set; }

    public static List<string> CreateDefaultColors() {
        return Enumerable.Repeat(DefaultColor, SlotCount).ToList();
    }

    /// <summary>
    /// Null gives five defaults; entries past the fifth are dropped and null or empty ones become
    /// DefaultColor, e.g. ["#F00", ""] gives ["#F00", "#808080", "#808080", "#808080", "#808080"].
    /// </summary>
    public static List<string> NormalizeColors(IEnumerable<string>? colors) {
        List<string> re = CreateDefaultColors();
        if (colors == null) {
            return re;
        }

        int index = 0;
        foreach (string color in colors) {
            if (index >= SlotCount) {
                break;
            }

            re[index] = NormalizeColor(color);
            index++;
        }

        return re;
    }

    public static string NormalizeColor(string? color) {
        if (string.IsNullOrEmpty(color)) {
            return DefaultColor;
        }

        return color;
    }

    /// <summary>
    /// Example: existing [a, b] with incoming ["", c] gives [a, c, default, default, default]; an
    /// empty incoming entry keeps the existing slot instead of resetting it.
    /// </summary>
    public static List<string> MergeColors(IEnumerable<string>? incomingColors, IEnumerable<string>? existingColors) {
        List<string> re = NormalizeColors(existingColors);
        if (incomingColors == null) {
            return re;
        }

        int index = 0;
        foreach (string? color in incomingColors) {
            if (index >= SlotCount) {
                break;
            }

            if (!string.IsNullOrEmpty(color)) {
                re[index] = color;
            }

            index++;
        }

        return re;
    }

    public override object Clone() {
        CustomColorsOptions re = (CustomColorsOptions)base.Clone();
        // A null Colors comes back as five defaults rather than null.
        re.Colors = Colors == null ? CreateDefaultColors() : new List<string>(Colors);
        return re;
    }
}
