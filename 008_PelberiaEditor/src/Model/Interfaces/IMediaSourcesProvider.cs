/*
 * Adds access to many media sources of the given type, alongside the single source that the base
 * provider returns.
 */
using System.Collections.Generic;
using Pelberia.Editor.Model.Content.Interfaces;

namespace Pelberia.Editor.Model.Interfaces;

public interface IMediaSourcesProvider<TSourceType> : IMediaSourceProvider<TSourceType>, IPlaybackContent where TSourceType : IMediaSource
{
    IEnumerable<TSourceType> GetMediaSources();
}
