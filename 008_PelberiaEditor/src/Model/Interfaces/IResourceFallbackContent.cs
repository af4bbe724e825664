using Pelberia.Editor.Model.Content.Interfaces;

namespace Pelberia.Editor.Model.Interfaces;

/// <summary>
/// Resource content with two versions of the resource - the original one and one on fallback location
/// </summary>
public interface IResourceFallbackContent : IResourceContent, IMediaSourcesProvider<IResourceMediaSource>
{
    /// <summary>
    /// Cache path of the fallback copy, kept separate from GetCachePath for the original.
    /// </summary>
    string GetFallbackCachePath();
}
