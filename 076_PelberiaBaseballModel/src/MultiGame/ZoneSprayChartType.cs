namespace Pelberia.Baseball.Model.MultiGame;

/// <summary>
/// The type of Zone Spray Chart that will be displayed
/// </summary>
public enum ZoneSprayChartType
{
    /// <summary>
    /// Report doesn't have a value
    /// </summary>
    None,

    /// <summary>
    /// With Pitches only
    /// </summary>
    PitchOnly,

    /// <summary>
    /// With Sprays only
    /// </summary>
    SprayOnly,

    /// <summary>
    /// With Pitches over Sprays
    /// </summary>
    EqualPitchSpray,

    /// <summary>
    ///  With Sprays over Infield Sprays
    /// </summary>
    EqualSprayInfieldSpray,

    // Named by the baseball app's converters (087).
    CombinedBatSprayChart,
    CombinedPitchLocationHistogram,

    // Named by the multi-game chart view model (075), which leaves it out of the chart type menu.
    CombinedView,
}
