/*
 * Pairs a video player control with a view of any type T, both fixed at construction and exposed
 * read-only.
 */
using Pelberia.Editor.Infrastructure.Interfaces;

namespace Pelberia.Editor.ViewModel.Media
{
    public class VideoPlayerControlView<T> : IVideoPlayerControlView<T>
    {
        public VideoPlayerControlView(IVideoPlayerControl player, T view)
        {
            Player = player;
            View = view;
        }
        public IVideoPlayerControl Player { get; }

        public T View { get; }
    }
}
