using System.Collections.Generic;

namespace Pelberia.Editor.ViewModel.Media;

/// <summary>Common reverse and forward rates for the playback-rate flyout and picker grids.</summary>
public static class FlyoutPlaybackRatePresets
{
    /// <summary>Minimum rate on the playback-rate slider (reverse maximum).</summary>
    public const double SliderMinRate = -6.0;

    /// <summary>Maximum rate on the playback-rate slider (forward maximum).</summary>
    public const double SliderMaxRate = 6.0;

    /// <summary>Slider step in rate units (0.25x).</summary>
    public const double SliderStep = 0.25;

    /// <summary>Reverse then forward speeds from -3x through 3x.</summary>
    public static IReadOnlyList<double> PresetRates { get; } =
    [
        -3.0,
        -2.0,
        -1.5,
        -1.0,
        -0.5,
        0.5,
        1.0,
        1.5,
        2.0,
        3.0
    ];
}
