namespace Pelberia.Editor.ViewModel.Services;

/// <summary>
/// Stores playback settings for trimming playback to content items specified in edit. Stores it
/// in memory, but loaded from app settings and persisted to app settings when changed.
/// </summary>
public interface ICondensePlaybackSessionState
{
    /// <summary>
    /// Whether playback is trimmed to the edit's content; kept per edit id.
    /// </summary>
    bool IsAutoTrimEnabled(string editId);

    /// <summary>
    /// Changes the setting; the new value is written to app settings.
    /// </summary>
    void SetAutoTrimEnabled(string editId, bool enabled);
}
