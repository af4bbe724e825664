/*
 * Playable resource content with its media source and a local cache path.
 */
using Pelberia.Editor.Model.Content.Interfaces;

namespace Pelberia.Editor.Model.Interfaces;

public interface IResourceContent : IMediaSourceProvider<IResourceMediaSource>, IPlaybackContent
{
    string GetCachePath();
}
