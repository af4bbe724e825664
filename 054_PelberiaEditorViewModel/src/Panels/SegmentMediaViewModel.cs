/*
 * Presents a recorded game segment as media that can be played, exported and synced. The
 * constructor builds a source provider from the media file and the delivery host. GetMediaSource
 * pushes the current segment into that provider before returning it, and GetCachePath joins the
 * local video cache folder with the provider's file name. Trim points are stored relative to
 * SequenceStartTime, and the in and out point properties are computed from them; a subscription
 * re-raises their change notices whenever either trim changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Client.Media;
using Pelberia.Editor.Data;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Model.Playback;
using Pelberia.Editor.Model.Tagging;
using Pelberia.Editor.Services.Interfaces;
using LanvaLix.Assets;
namespace Pelberia.Editor.ViewModel.Panels;
public sealed partial class SegmentMediaViewModel : MediaFileSegment, IMediaContent, IPlaybackContent, IPlaybackRange, ISegmentMediaSource, ISegmentSource, IResourceMediaSource, IMediaSource, IEquatable<IMediaSource>, IResourceContent, IMediaSourceProvider<IResourceMediaSource>, IExportMediaContent, IExportContent, ISyncableContent
{
	private readonly IStorageLocator _storageLocator;
	private ISegmentMediaSourceProvider _source;
	private ulong? _trimInTime;
	private ulong? _trimOutTime;

	[Reactive]
	public partial int DownloadProgress { get; set; }

	[Reactive]
	public partial MediaSyncJobState MediaSyncState { get; set; }

	[Reactive]
	public partial string? MediaSyncError { get; set; }

	[Reactive]
	public partial string? MediaSyncCancelReasoning { get; set; }

	public string Id => string.Empty;

	public string Title => string.Empty;

	public string Comments => string.Empty;

	public MediaContentType ContentType => MediaContentType.Video;

	public bool IsEnabled { get; set; } = true;
	

	public ulong? TrimInTime
	{
		get
		{
			return _trimInTime;
		}
		set
		{
			// A value above SequenceStartTime is made relative to it, and a result at or past
			// Duration clears the trim. Example: with SequenceStartTime 1000 and Duration 2000, a
			// value of 1500 stores 500, while 3500 gives 2500 and stores null.
			ulong? relativeStartTime = (((value ?? 0uL) > base.SequenceStartTime) ? (value - base.SequenceStartTime) : value);
			this.RaiseAndSetIfChanged(ref _trimInTime, (relativeStartTime >= base.Duration) ? null : relativeStartTime);
		}
	}

	public ulong? TrimOutTime
	{
		get
		{
			return _trimOutTime;
		}
		set
		{
			ulong? relativeEndTime = (((value ?? 0uL) > base.SequenceStartTime) ? (value - base.SequenceStartTime) : value);
			this.RaiseAndSetIfChanged(ref _trimOutTime, (relativeEndTime >= base.Duration) ? null : relativeEndTime);
		}
	}

	/// <summary>
	/// Reports the trimmed out point as the length when one is set, and the full segment duration
	/// otherwise.
	/// </summary>
	ulong? IMediaContent.Duration => TrimOutTime ?? Duration;

	public bool CanTrim => false;

	public bool CanSwitchPlayerMode => false;

	public bool CanStartLate => false;

	public string FileName => _source.FileName;

	public Uri Location => _source.Location;

	public ulong? InPointTime => TrimInTime.HasValue ? this.GetRelativePlaybackStartTime() : null;

	public ulong? OutPointTime => TrimOutTime.HasValue ? this.GetRelativePlaybackEndTime() : null;

	public ulong? MediaInPointTime => null;

	public ulong? MediaOutPointTime => null;

	public IPlaybackContent Content => this;

	public string SyncId => $"{base.GameId}_{base.SegmentOrder}";

	public CacheState Cached => MediaSyncState.ToCacheState();

	public SegmentMediaViewModel(IStorageLocator storageLocator, IAppConfigurationService appConfigurationService, MediaFile source)
		: base(source)
	{
		_storageLocator = storageLocator;
		_source = VideoSourceFactory.CreateSegment<ISegmentMediaSourceProvider>(source, appConfigurationService.VideoDeliveryHost);
		// InPointTime and OutPointTime are computed rather than stored, so without this
		// subscription, bindings would not see them change after a trim.
		this.WhenAnyValue(x => x.TrimInTime, x => x.TrimOutTime).Subscribe(delegate
		{
			this.RaisePropertyChanged("InPointTime", "OutPointTime");
		});
	}

	public string GetCachePath()
	{
		return Path.Combine(_storageLocator.LocalVideoCache, _source.FileName);
	}

	public ulong GetPlaybackStartTime()
	{
		if (TrimInTime.HasValue)
		{
			return GetTiming(TrimInTime.Value);
		}
		return GetTiming(base.SegmentStartTime);
	}

	public ulong GetPlaybackEndTime()
	{
		if (TrimOutTime.HasValue)
		{
			return GetTiming(TrimOutTime.Value);
		}
		return GetTiming(base.SegmentEndTime);
	}

	/// <summary>
	/// Makes a time relative to SegmentStartTime: 500 with a start of 200 gives 300. A time below
	/// the start wraps the unsigned difference, which turns negative once cast to long, so Max
	/// returns 0.
	/// </summary>
	private ulong GetTiming(ulong time)
	{
		return (ulong)Math.Max(0L, (long)(time - base.SegmentStartTime));
	}

	public IResourceMediaSource GetMediaSource()
	{
		_source.UpdateSource(this);
		return _source;
	}

	/// <summary>
	/// Yields a single play range, open at whichever end has no trim, when at least one trim is
	/// set; otherwise it yields nothing.
	/// </summary>
	public IEnumerable<TrimmingBase> GetTrimmings()
	{
		IEnumerable<TrimmingBase> ranges = Enumerable.Empty<TrimmingBase>();
		if (TrimInTime.HasValue || TrimOutTime.HasValue)
		{
			return new PlayRangeTrimming[1]
			{
				new PlayRangeTrimming
				{
					Start = TrimInTime,
					End = TrimOutTime
				}
			};
		}
		return ranges;
	}

	public bool SetTrimming(TrimmingBase trimming, double? sourceLength)
	{
		return false;
	}

	public bool Equals(IMediaSource? other)
	{
		if (other == null)
		{
			return false;
		}
		if (!(other is SegmentMediaViewModel other2))
		{
			return false;
		}
		// Only other instances of this class can match, and only when their locations resolve to
		// the same absolute URI.
		return Location.AbsoluteUri.Equals(other2.Location.AbsoluteUri);
	}

	public string GetMediaPath()
	{
		return GetCachePath();
	}

	public void FillTagInfo(ITagsInfoProvider tagsInfoProvider)
	{
	}

	uint ISegmentMediaSource.GameId => base.GameId;
}
