/*
 * Maps any font family name to one of four supported names, defaulting to Helvetica.
 * ReplaceFontIfNeeded writes the result back into a text configuration.
 */
namespace Pelberia.Client.Skia.Shapes.Interfaces;

public static class ShapeTextConfigurationFontReplacer
{
    private static readonly string[] SupportedFamilyNames =
    {
        "Arial",
        "Helvetica",
        "Times New Roman",
        "Courier New",
    };

    public const string DefaultFamilyName = "Helvetica";
    public static IReadOnlyList<string> SupportedFamilyNamesList => SupportedFamilyNames;

    public static string NormalizeFamilyName(string? familyName)
    {
        if (string.IsNullOrWhiteSpace(familyName))
        {
            return DefaultFamilyName;
        }

        // After trimming, a case-insensitive exact match returns the list's own spelling, so "
        // arial " becomes "Arial".
        var normalized = familyName.Trim();
        foreach (var supportedFamilyName in SupportedFamilyNames)
        {
            if (string.Equals(normalized, supportedFamilyName, StringComparison.OrdinalIgnoreCase))
            {
                return supportedFamilyName;
            }
        }

        // Substring checks run in this order, so "Arial Black" gives "Arial" and "Times Arial"
        // gives "Times New Roman". A name matching none, such as "Verdana", falls through to
        // Helvetica.
        var lower = normalized.ToLowerInvariant();
        if (lower.Contains("courier", StringComparison.Ordinal)) return "Courier New";
        if (lower.Contains("times", StringComparison.Ordinal)) return "Times New Roman";
        if (lower.Contains("arial", StringComparison.Ordinal)) return "Arial";
        if (lower.Contains("helvetica", StringComparison.Ordinal)) return "Helvetica";

        return DefaultFamilyName;
    }

    public static void ReplaceFontIfNeeded(IShapeTextConfiguration shapeTextConfiguration)
    {
        shapeTextConfiguration.FamilyName = NormalizeFamilyName(shapeTextConfiguration.FamilyName);
    }
}
