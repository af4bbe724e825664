/*
 * Four fixed colors, each parsed once from an ARGB hex string when the class is first used.
 */
using Avalonia.Media;

namespace Pelberia.Editor.View.Controls;

public static class EditorKnowColors
{
    public static Color ErrorColor { get; } = Color.Parse("#ffc94f4f");
    public static Color WarningColor { get; } = Color.Parse("#ffffb700");
    public static Color OkColor { get; } = Color.Parse("#ff4caf50");
    public static Color NeutralColor { get; } = Color.Parse("#ff808080");
}
