/*
 * A media source with an identifier, a source type and MP4 segment settings, all set only at
 * initialization.
 */
using System;
using LanvaLix.Editor;

namespace Pelberia.Editor.Model.Interfaces;

public interface IMediaSourceWithMp4SegmentSettings : IMediaSource, IEquatable<IMediaSource>
{
    string MediaIdentifier { get; init; }
    MediaSourceType SourceType { get; init; }
    public Mp4SegmentSettings Mp4SegmentSettings { get; init; }
}
