/*
 * Formal media source types that are passed, together with a location type, to
 * IPlaybackProviderFactory.
 */
namespace Pelberia.Editor.Model.Playback;

public enum FormalMediaSourceType
{
    Resource,
    HyperMedia,
    Habari,
    Hls,
    Stream
}
