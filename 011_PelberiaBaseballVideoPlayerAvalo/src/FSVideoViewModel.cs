/*
 * Exposes a video player and its angle playback state as observable properties, which bound views
 * follow whenever either is replaced.
 */
using ReactiveUI;
using Pelberia.Baseball.Video;

namespace Pelberia.Baseball.VideoPlayer.Avalonia
{
    public class FSVideoViewModel : ReactiveObject
    {
        private IVideoPlayer _videoPlayer;
        private AnglePlayerState _playerState;

        public IVideoPlayer VideoPlayer
        {
            get => _videoPlayer;
            // Notifies only when the value differs, so reassigning the same instance raises
            // nothing.
            set => this.RaiseAndSetIfChanged(ref _videoPlayer, value);
        }

        public AnglePlayerState PlayerState
        {
            get => _playerState;
            set => this.RaiseAndSetIfChanged(ref _playerState, value);
        }
    }
}
