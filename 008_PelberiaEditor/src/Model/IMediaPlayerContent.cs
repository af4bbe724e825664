/*
 * Bundles what a media player receives: the playback content, playlist type, host panel, seek mode
 * and start options such as autoplay.
 */
using Pelberia.Editor.Model.Content.Interfaces;

namespace Pelberia.Editor.Model
{
    public interface IMediaPlayerContent
    {
        IPlaybackContent Content { get; }

        PlaylistType PlaylistType { get; }

        PanelDescriptor PanelHost { get; }

        SeekMode SeekMode { get; }

        bool CanSeekOutbound { get; }

        bool? AutoPlay { get; }

        bool StartWithLivePreview { get; }
    }
}
