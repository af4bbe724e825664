using Avalonia.Media;

namespace TelvaRia.App.Services.Printing;

public static class PrintConstants
{
    /// <summary>
    /// Horizontal print margins in device-independent units; both match the 40-unit side margin the
    /// leaderboard grid applies.
    /// </summary>
    public const double MultigameHorizontalMargin = 40;
    public const double PclaHorizontalMargin = 40;

    /// <summary>
    /// Header font and brush form a pair, white text on dark slate gray; change them together to
    /// keep the text readable.
    /// </summary>
    public static readonly ISolidColorBrush DarkBackgroundHeaderFont
        = Brushes.White;

    public static readonly ISolidColorBrush DarkBackgroundHeaderBrush
        = Brushes.DarkSlateGray;

    /// <summary>
    /// Body pair, black text on a white background.
    /// </summary>
    public static readonly ISolidColorBrush LightBackgroundFont
        = Brushes.Black;

    public static readonly ISolidColorBrush LightBackgroundBrush
        = Brushes.White;

    public const string CopyrightText = "©2019-2020 Example Company, Inc.";
}
