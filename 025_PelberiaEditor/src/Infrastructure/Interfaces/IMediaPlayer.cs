namespace Pelberia.Editor.Infrastructure.Interfaces;

/// <summary>
/// A media player the playback service can register, load content into, play, pause and close:
/// its state, its content handling, its common controls and its live preview switch.
/// </summary>
public interface IMediaPlayer : IMediaPlayerControlState, IMediaPlayerContentHandler, IMediaPlayerCommonControl,
    IMediaPlayerLivePreviewControl
{
}
