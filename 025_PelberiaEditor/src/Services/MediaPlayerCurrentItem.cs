/*
 * An immutable snapshot that pairs a playback content item with whether it is playing, so that
 * both values are always published together.
 */
using Pelberia.Editor.Model.Content.Interfaces;

namespace Pelberia.Editor.Services
{
    public class MediaPlayerCurrentItem
    {
        public IPlaybackContent Content { get; }

        public bool IsPlaying { get; }

        public MediaPlayerCurrentItem(IPlaybackContent content, bool isPlaying)
        {
            Content = content;
            IsPlaying = isPlaying;
        }
    }
}
