/*
 * Playable content that returns a single media source of the given type.
 */
using Pelberia.Editor.Model.Content.Interfaces;

namespace Pelberia.Editor.Model.Interfaces;

public interface IMediaSourceProvider<TSourceType> : IPlaybackContent where TSourceType : IMediaSource
{
    TSourceType GetMediaSource();
}
