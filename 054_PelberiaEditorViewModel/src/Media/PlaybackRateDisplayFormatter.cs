using System;

namespace Pelberia.Editor.ViewModel.Media;

/// <summary>Formats playback rate for UI labels (e.g. 0.5x, -2x).</summary>
public static class PlaybackRateDisplayFormatter
{
    /// <summary>Formats a rate for display.</summary>
    /// <param name="rate">Playback rate.</param>
    /// <param name="includeMultiplierSuffix">Append <c>x</c> when true; use false when the UI shows a separate multiplier badge.</param>
    public static string Format(double rate, bool includeMultiplierSuffix = true)
    {
        // Rates at or near zero print as a plain 0, so a tiny negative value never shows as "-0".
        if (rate.NearEquals(0.0))
        {
            return includeMultiplierSuffix ? "0x" : "0";
        }

        var magnitude = Math.Abs(rate);
        // Whole magnitudes drop decimals, others keep up to two: 2.0 gives "2", 1.5 gives "1.5",
        // 0.333 gives "0.33".
        var magnitudeText = magnitude % 1.0 < 0.001
            ? magnitude.ToString("0", System.Globalization.CultureInfo.InvariantCulture)
            : magnitude.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);

        // The sign is added back by hand because the magnitude was formatted without it.
        var rateText = rate < 0.0 ? "-" + magnitudeText : magnitudeText;
        return includeMultiplierSuffix ? rateText + "x" : rateText;
    }
}
