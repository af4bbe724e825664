/*
 * Removes every double-quote character from a string, so a"b becomes ab, while null or empty input
 * comes back unchanged.
 */
namespace Pelberia.SourceManager.VMS.Services.Extensions;

internal static class StringExtensions
{
    internal static string? EscapeArgument(this string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return value;
        }

        // Strip double-quotes.
        return value.Replace("\"", "");
    }
}
