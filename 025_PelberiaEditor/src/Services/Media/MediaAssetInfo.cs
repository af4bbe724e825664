/*
 * Observable view of one media asset. Its identity comes from the lookup passed to the
 * constructor. The descriptive fields are reactive properties that raise change notifications only
 * when a new value differs from the old one. UpdateFromState copies a state notification into
 * those properties in one pass; SizeOnDisk is not part of it and must be set separately.
 */
using System;
using System.ComponentModel;
using ReactiveUI;
using Pelberia.Asset.DownloadClient;
using Pelberia.Client.Media;
using Pelberia.Editor.Infrastructure.Services.Media.Lookup;

namespace Pelberia.Editor.Services.Media;

public class MediaAssetInfo : ReactiveObject, IAssetInfo
{
    private string _name;
    private double _totalDuration;
    private DateTime _lastModifiedDate;
    private DateTime _createdDate;
    private bool _isLive;
    private bool _unresolved;
    private long _sizeOnDisk;
    private AssetDownloader.SegmentGroup[] _segmentProgress;
    private readonly IAssetLookup _assetData;

    public string AssetID => _assetData.AssetID;

    public string Name
    {
        get => _name;
        set => this.RaiseAndSetIfChanged(ref _name, value);
    }

    public double Duration
    {
        get => _totalDuration;
        set => this.RaiseAndSetIfChanged(ref _totalDuration, value);
    }

    public DateTime LastModifiedDate
    {
        get => _lastModifiedDate;
        set => this.RaiseAndSetIfChanged(ref _lastModifiedDate, value);
    }

    public DateTime CreatedDate
    {
        get => _createdDate;
        set => this.RaiseAndSetIfChanged(ref _createdDate, value);
    }

    public bool IsLive
    {
        get => _isLive;
        set => this.RaiseAndSetIfChanged(ref _isLive, value);
    }

    public bool Unresolved
    {
        get => _unresolved;
        set => this.RaiseAndSetIfChanged(ref _unresolved, value);
    }

    public long SizeOnDisk
    {
        get => _sizeOnDisk;
        set => this.RaiseAndSetIfChanged(ref _sizeOnDisk, value);
    }

    public AssetDownloader.SegmentGroup[] SegmentProgress
    {
        get => _segmentProgress;
        set => this.RaiseAndSetIfChanged(ref _segmentProgress, value);
    }

    public MediaAssetInfo(IAssetLookup asset)
    {
        _assetData = asset ?? throw new ArgumentNullException(nameof(asset));
    }

    public void UpdateFromState(MediaAssetInfoStateNotification state)
    {
        if (state == null)
        {
            throw new ArgumentNullException(nameof(state));
        }

        Name = state.State.Name;
        // IsLive is derived: it is true only for the Live file status and false for every other
        // status.
        IsLive = state.State.FileStatus == AssetFileStatus.Live;
        Unresolved = state.State.Unresolved;
        CreatedDate = state.State.CreatedDate;
        LastModifiedDate = state.State.LastModifiedDate;
        Duration = state.State.Duration;
        // The array is assigned by reference. RaiseAndSetIfChanged compares arrays by reference,
        // so changing the same array in place raises no notification.
        SegmentProgress = state.State.Segments;
    }

    /// <summary>
    /// Equality compares AssetID ordinally, so the comparison is case-sensitive. A null other is
    /// never equal.
    /// </summary>
    bool IEquatable<IAssetLookup>.Equals(IAssetLookup other) =>
        other is not null && string.CompareOrdinal(AssetID, other.AssetID) == 0;
}
