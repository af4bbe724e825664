/*
 * Picks the text shown for a code button. A shown title uses the trimmed primary name. Otherwise
 * the trimmed default output is used, falling back to the primary name, and then to the caller's
 * placeholder when the name is blank.
 */
namespace Pelberia.Client.Import.TelteVel.CodeWindow;

public static class ScCodeWindowDefaultOutput
{
    public static string NormalizeDisplayOverride(string raw)
    {
        if (string.IsNullOrWhiteSpace(raw))
        {
            return null;
        }

        var trimmed = raw.Trim();
        // After trimming, a lone question mark counts as no override, so " ? " yields null just
        // like whitespace does.
        return trimmed == "?" ? null : trimmed;
    }

    public static string ResolveButtonDisplayText(ScCodeButton button, string emptyNamePlaceholder)
    {
        if (button.ShowTitle)
        {
            return ResolvePrimaryName(button.PrimaryName, emptyNamePlaceholder);
        }

        var output = NormalizeDisplayOverride(button.DefaultOutput);
        return string.IsNullOrWhiteSpace(output) ? ResolvePrimaryName(button.PrimaryName, emptyNamePlaceholder) : output;
    }

    public static string ResolveTagName(ScCodeButton button, string emptyNamePlaceholder)
        => ResolvePrimaryName(button.PrimaryName, emptyNamePlaceholder);

    private static string ResolvePrimaryName(string primaryName, string emptyNamePlaceholder)
        => string.IsNullOrWhiteSpace(primaryName) ? emptyNamePlaceholder : primaryName.Trim();
}
