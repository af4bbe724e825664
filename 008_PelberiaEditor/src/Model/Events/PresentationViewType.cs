namespace Pelberia.Editor.Model.Events;

/// <summary>
/// None means no view is shown, and Loading marks a view being prepared.
/// </summary>
public enum PresentationViewType
{
    None,
    Loading,
    Playlist,
    Timeline,
    Sequencer,
    Matrix,
    Media
}
