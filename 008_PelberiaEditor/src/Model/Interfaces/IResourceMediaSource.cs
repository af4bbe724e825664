using System;

namespace Pelberia.Editor.Model.Interfaces;

/// <summary>
/// Resource media source provided by resource content, which can be cached and synchronized
/// </summary>
public interface IResourceMediaSource : IMediaSource, IEquatable<IMediaSource>
{
    /// <summary>
    /// File name of the source without any relation to the location (and same or different from media source file name)
    /// </summary>
    string FileName { get; }

    /// <summary>
    /// Canonical remote location of the source
    /// </summary>
    /// <remarks>This propery can get corrupted in transportation or is not stable enough according to local playback state, should not be used in key search/comparison of the media source. Please study if a given <see cref="ISegmentMediaSource"/> can help with identifying the media source.</remarks>
    Uri Location { get; }
}
