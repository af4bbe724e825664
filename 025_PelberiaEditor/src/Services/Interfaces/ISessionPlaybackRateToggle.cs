namespace Pelberia.Editor.Services.Interfaces;

/// <summary>
/// Each direction keeps its own previous rate.
/// </summary>
public interface ISessionPlaybackRateToggle
{
    /// <summary>
    /// Toggles between 100% (normal) rate and the previous forward rate.
    /// </summary>
    void ToggleForward();

    /// <summary>
    /// Toggles between 100% (normal) rate and the previous reverse rate.
    /// </summary>
    void ToggleReverse();
}
