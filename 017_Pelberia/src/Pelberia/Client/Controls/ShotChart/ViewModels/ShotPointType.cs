namespace Pelberia.Client.Controls.ShotChart.ViewModels;

/// <summary>
/// Represents the type of the shot point, i.e., hit or miss.
/// </summary>
public enum ShotPointType
{
    /// <summary>
    /// Fallback value, should never be used.
    /// </summary>
    Default,

    /// <summary>
    /// A shot that was made.
    /// </summary>
    Hit,

    /// <summary>
    /// A shot that was missed.
    /// </summary>
    Miss,
}
