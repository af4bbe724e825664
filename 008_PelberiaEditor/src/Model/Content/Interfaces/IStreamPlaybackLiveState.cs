namespace Pelberia.Editor.Model.Content.Interfaces;

/// <summary>
/// State information about if stream of an asset is live or not.
/// </summary>
public interface IStreamPlaybackLiveState
{
    /// <summary>
    /// Whether content is live or not.
    /// </summary>
    bool IsLive { get; }
}
