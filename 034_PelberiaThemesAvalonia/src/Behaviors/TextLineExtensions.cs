/*
 * Reports a text line as not fitting when it was collapsed or overflowed, or when any run's text
 * is exactly "...".
 */
using System.Linq;
using Avalonia.Media.TextFormatting;

namespace Pelberia.Themes.Avalonia.Behaviors;

internal static class TextLineExtensions
{
    public static bool DoesNotFit(this TextLine line)
    {
        return line.HasCollapsed || line.HasOverflowed ||
               line.TextRuns.Any(r => r.Text.ToString() == "...");
    }
}
