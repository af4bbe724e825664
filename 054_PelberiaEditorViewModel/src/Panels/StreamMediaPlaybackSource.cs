/*
 * Presents a stream asset as playable stream content that cannot be trimmed, has no local copy and
 * starts in Live mode. Time bounds, trim points and playback ranges all read null or 0 unless a
 * subclass overrides the virtual ones. Equality and hashing go by MediaIdentifier.
 */
using System;
using System.Collections.Generic;
using Pelberia.Client.Media;
using Pelberia.Editor.Data;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Model.Playback;
using LanvaLix.Editor;

namespace Pelberia.Editor.ViewModel.Panels;

public class StreamMediaPlaybackSource : StreamMediaSource, IStreamMediaContent
{
    public StreamMediaPlaybackSource(IAssetLookup assetRef, string title)
        : base(assetRef)
    {
        Title = title;
    }

    /// <summary>
    /// Leaves Title null; only the public constructor sets it.
    /// </summary>
    protected StreamMediaPlaybackSource(
        IAssetLookup assetRef,
        Mp4SegmentSettings segmentSettings)
        : base(assetRef, segmentSettings)
    {
    }

    public string? Title { get; }

    /// <inheritdoc />
    public string AssetID => AssetRef?.AssetID;

    public string Id => string.Empty;

    public bool HasLocalInstance => false;

    /// <summary>
    /// Starts in Live mode; callers can switch it.
    /// </summary>
    public StreamPlaybackMode MediaMode { get; set; } = StreamPlaybackMode.Live;

    public virtual MediaContentType ContentType => MediaContentType.StreamMedia;

    public virtual ulong? StartTime => default;

    public virtual ulong? EndTime => default;

    public ulong? TrimInTime => default;

    public ulong? TrimOutTime => default;

    /// <summary>
    /// Uses the base duration when present, otherwise the asset's Duration if the asset is an
    /// IAssetInfo, else null.
    /// </summary>
    public override ulong? Duration => base.Duration is { } baseDuration
        ? baseDuration
        : AssetRef is IAssetInfo assetInfo ? Convert.ToUInt64(assetInfo.Duration) : null;

    public bool CanTrim => false;

    public bool CanSwitchPlayerMode => false;

    public bool CanStartLate => false;

    public IStreamMediaSource GetMediaSource() => this;

    public void FillTagInfo(ITagsInfoProvider tagsInfoProvider) { }

    public virtual ulong GetPlaybackRangeStartTime() => 0;

    public virtual ulong GetPlaybackRangeEndTime() => 0;

    public virtual IEnumerable<TrimmingBase>? GetTrimmings() => Array.Empty<TrimmingBase>();

    public bool SetTrimming(
        TrimmingBase trimming,
        double? sourceLength) => false;

    public virtual ulong GetPlaybackStartTime() => 0;

    public virtual ulong GetPlaybackEndTime() => 0;

    /// <summary>
    /// A missing StartTime or EndTime, as in this class's defaults, means every time is contained;
    /// with both set, the range is inclusive at each end.
    /// </summary>
    public bool Contains(ulong time)
    {
        if (!StartTime.HasValue || !EndTime.HasValue)
            return true;

        return StartTime.HasValue switch
        {
            false => time < EndTime.GetValueOrDefault() && EndTime.HasValue,
            _ => EndTime.HasValue switch
            {
                false => time > StartTime.GetValueOrDefault() && StartTime.HasValue,
                _ => time >= StartTime.GetValueOrDefault() && StartTime.HasValue
                     && time <= EndTime.GetValueOrDefault() && EndTime.HasValue
            }
        };
    }

    public override bool Equals(object? obj)
    {
        if (obj == null)
            return false;

        if (ReferenceEquals(this, obj))
            return true;

        // Any StreamMediaSource, not only this type, can compare equal; other objects reach the
        // overload as null and return false.
        return Equals(obj as StreamMediaSource);
    }

    /// <summary>
    /// Compares against the other source's identifier, so two sources with the same
    /// MediaIdentifier count as equal.
    /// </summary>
    bool Equals(StreamMediaSource? other) => other != null && MediaIdentifier == other.MediaIdentifier;

    /// <summary>
    /// Hashes the same identifier that Equals compares, so equal sources share a hash.
    /// </summary>
    public override int GetHashCode() => MediaIdentifier.GetHashCode();
}
