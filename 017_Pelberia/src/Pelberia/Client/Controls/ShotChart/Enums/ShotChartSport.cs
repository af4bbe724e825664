namespace Pelberia.Client.Controls.ShotChart.Enums;

/// <summary>
/// Represents a sport supported by the ShotChart.
/// </summary>
public enum ShotChartSport
{
    /// <summary>
    /// Basketball isn't supported for this sport.
    /// </summary>
    Unsupported,

    /// <summary>
    /// Support for Basketball has been enabled for this sport.
    /// </summary>
    Basketball,
}
