namespace Pelberia.Editor.Model.Content.Interfaces;

/// <summary>
/// Content whose text overlays the export renders into images laid over its video.
/// </summary>
public interface ITextOverlayContent
{
}
