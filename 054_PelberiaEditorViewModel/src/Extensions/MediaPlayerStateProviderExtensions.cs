/*
 * Combines player state flags into two playback checks.
 */
using Pelberia.Editor.Model.Playback;
using Pelberia.Editor.Services.Interfaces;

namespace Pelberia.Editor.ViewModel.Extensions
{
    public static class MediaPlayerStateProviderExtensions
    {
        public static bool IsPausedByUser(this IMediaPlayerStateProvider state)
        {
            // A null stateful-pause result makes this false, whereas IsPlayingAndNotPausedByUser
            // treats null as no stateful pause.
            return !state.IsPlaying && state.TryGetIsStatefulPause() == false && 
                   state.MediaState != MediaState.Paused;
        }

        public static bool IsPlayingAndNotPausedByUser(this IMediaPlayerStateProvider state)
        {
            return state.IsPlaying && 
                   !state.TryGetIsStatefulPause().GetValueOrDefault();
        }
    }
}
