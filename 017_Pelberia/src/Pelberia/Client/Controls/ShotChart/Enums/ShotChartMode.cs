namespace Pelberia.Client.Controls.ShotChart.Enums;

/// <summary>
/// Represents the different modes for a shot chart.
/// </summary>
public enum ShotChartMode
{
    /// <summary>
    /// Allows multiple points to be selected.
    /// </summary>
    MultiSelect,

    /// <summary>
    /// Allows a single point is selected and determines its type.
    /// </summary>
    Tagging,

    Playlist,

    Play,
}
