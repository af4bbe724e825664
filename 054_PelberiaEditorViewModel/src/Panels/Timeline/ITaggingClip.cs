namespace Pelberia.Editor.ViewModel.Panels.Timeline;

/// <summary>
/// An interface for a clip that can be tagged.
/// </summary>
public interface ITaggingClip
{
    /// <summary>
    /// Whether the clip's end may be moved at present.
    /// </summary>
    bool CanPosition { get; }

    /// <summary>
    /// Id of the requester that owns this tagging clip.
    /// </summary>
    string RequesterId { get; }

    /// <summary>
    /// Moves the clip's end; commit false gives a live preview, true stores the change.
    /// </summary>
    void SetEndPosition(double position, bool commit);
}
