/*
 * Returns a playback provider for a source type and location pair; the Try name signals that there
 * may be no match.
 */
using Pelberia.Editor.Model.Playback;

namespace Pelberia.Editor.Model.Interfaces;

public interface IPlaybackProviderFactory
{
    IPlaybackProviderBase TryGetProvider(FormalMediaSourceType sourceType, MediaLocationType locationType);
}
