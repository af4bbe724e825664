namespace Pelberia.Editor.Model.Interfaces;

/// <summary>
/// A source of media that playback can load: a resource file, a stream asset or a segment of one.
/// </summary>
public interface IMediaSource
{
}
