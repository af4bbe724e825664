/*
 * Caching outcome of content; NotCached is 0 and is the default value.
 */
namespace Pelberia.Editor.Model.Content.Interfaces;

public enum CacheState
{
    NotCached,
    Cached,
    FailedToCache
}
