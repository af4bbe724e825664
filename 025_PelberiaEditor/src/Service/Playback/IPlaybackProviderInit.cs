/*
 * Initialized with a video player control. Tries to set playback for content under a configuration
 * and returns a success flag with an optional payload. Status updates arrive as a pair of strings.
 */
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Playback;

namespace Pelberia.Editor.Service.Playback;

public interface IPlaybackProviderInit
{
    event Action<string, string>? StatusUpdate;

    void Init(IVideoPlayerControl player);

    Task<Tuple<bool, object?>> TrySetPlayback(IPlaybackContent content, PlaybackConfiguration configuration,
        CancellationToken cancellation);
}
