/*
 * Gathers state, size, rate, live-preview, common, seek, rate-control, live-preview-control and
 * marker interfaces into one video player contract. It adds buffering state and event, a settable
 * nullable cap on rendered height, millisecond skipping and frame stepping, volume and mute
 * setters, and asynchronous open and close.
 */
using System.Threading;
using System.Threading.Tasks;

using Pelberia.Editor.Model.Playback;

namespace Pelberia.Editor.Infrastructure.Interfaces
{
    public interface IVideoPlayerControl : IMediaPlayerControlState,
        IMediaPlayerContentSize,
        IPlaybackRateState,
        ILivePreviewState,
        IMediaPlayerCommonControl,
        IMediaPlayerSeekControl,
        IMediaPlayerRateControl,
        IMediaPlayerLivePreviewControl,
        IMediaPlayerMarkerControl

    {
        bool IsBuffering { get; }
        int? MaxVideoRenderedHeight { get; set; }

        event Action<bool> Buffering;

        /// <summary>
        /// Skip takes a millisecond offset as a double, while SkipFrame and ScrubFrame take an int
        /// frame offset.
        /// </summary>
        void Skip(double offsetInMilliseconds);
        void SkipFrame(int offset);
        void ScrubFrame(int offset);

        void SetVolume(double volume);

        void SetIsMuted(bool isMuted);

        /// <summary>
        /// Open requires a cancellation token with no default; Close takes none.
        /// </summary>
        Task Open(PlaylistItem item, CancellationToken cancellationToken);

        Task Close();
    }
}
