namespace Pelberia.Editor.View.Panels;

/// <summary>
/// The playlist panel's client extension, which PlaylistPanel.ClipCell holds a field of; nothing of the
/// panel calls a member of it.
/// </summary>
public interface IPlaylistClientExtension
{
}
