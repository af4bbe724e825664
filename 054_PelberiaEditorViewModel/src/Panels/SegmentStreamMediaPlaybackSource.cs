/*
 * Plays a timed slice of a streamed asset as a segment that can be exported and synced. The range
 * starts at SegmentStartTime and runs for Duration. When the start is zero and the referenced
 * asset reports itself live, the playback start and end both collapse to 0. Range queries delegate
 * to the playback times, and two such sources are compared by identifier, start and end.
 */
using System;
using System.Collections.Generic;
using ReactiveUI.SourceGenerators;
using Pelberia.Client.Media;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Model.Playback;
using LanvaLix.Editor;
namespace Pelberia.Editor.ViewModel.Panels;
[IReactiveObject]
public partial class SegmentStreamMediaPlaybackSource : StreamMediaPlaybackSource, ISegmentSource, IExportStreamContent, IExportContent, IPlaybackRange, ISyncableContent
{
	[Reactive]
	public partial int DownloadProgress { get; set; }

	[Reactive]
	public partial MediaSyncJobState MediaSyncState { get; set; }

	[Reactive]
	public partial string? MediaSyncError { get; set; }

	[Reactive]
	public partial string? MediaSyncCancelReasoning { get; set; }

	public override ulong? StartTime => base.SegmentStartTime;

	/// <summary>
	/// Null when either the start or the duration is null.
	/// </summary>
	public override ulong? EndTime => base.SegmentStartTime + Duration;

	public override MediaContentType ContentType
	{
		get
		{
			if (Mp4SegmentSettings != null)
			{
				return MediaContentType.SegmentMedia;
			}
			return MediaContentType.Livestream;
		}
	}

	public string Comments => string.Empty;

	public IPlaybackContent Content => this;

	/// <summary>
	/// Example: identifier abc, start 10 and end 40 give abc_10_40; a null end leaves an empty part
	/// after the last underscore.
	/// </summary>
	public string SyncId => $"{base.MediaIdentifier}_{StartTime}_{EndTime}";

	public CacheState Cached => MediaSyncState.ToCacheState();

	ulong ISegmentSource.SegmentStartTime => base.SegmentStartTime.GetValueOrDefault();

	/// <summary>
	/// A null duration reports 0.
	/// </summary>
	uint ISegmentSource.Duration => (uint)(Duration ?? 0);

	public SegmentStreamMediaPlaybackSource(IAssetLookup assetRef, Mp4SegmentSettings segmentSettings)
		: base(assetRef, segmentSettings)
	{
	}

	public override ulong GetPlaybackRangeStartTime()
	{
		return GetPlaybackStartTime();
	}

	public override ulong GetPlaybackRangeEndTime()
	{
		return GetPlaybackEndTime();
	}

	public override IEnumerable<TrimmingBase> GetTrimmings()
	{
		return new PlayRangeTrimming[1]
		{
			new PlayRangeTrimming
			{
				Type = PlayRangeTrimming.RangeType.Sequence,
				Start = StartTime,
				End = EndTime
			}
		};
	}

	private bool IsLive
	{
		get
		{
			// A null start does not equal zero, so an unset start never counts as live.
			if (base.SegmentStartTime == 0L)
			{
				return (base.AssetRef as IAssetInfo)?.IsLive ?? false;
			}
			return false;
		}
	}

	public override ulong GetPlaybackStartTime()
	{
		if (!IsLive)
		{
			return base.SegmentStartTime.GetValueOrDefault();
		}
		return 0uL;
	}

	public override ulong GetPlaybackEndTime()
	{
		if (!IsLive)
		{
			return (base.SegmentStartTime + Duration).GetValueOrDefault();
		}
		return 0uL;
	}

	public override bool Equals(IMediaSource? other)
	{
		if (other is SegmentStreamMediaPlaybackSource segment)
		{
			if (base.MediaIdentifier.Equals(segment.MediaIdentifier))
			{
				ulong? startTime = StartTime;
				ulong? startTime2 = segment.StartTime;
				// Nullable values match only when both are null or both hold the same number; the
				// end times are then compared the same way.
				if ((startTime.GetValueOrDefault() == startTime2.GetValueOrDefault()) && (startTime.HasValue == startTime2.HasValue))
				{
					startTime2 = EndTime;
					startTime = segment.EndTime;
					return (startTime2.GetValueOrDefault() == startTime.GetValueOrDefault()) && (startTime2.HasValue == startTime.HasValue);
				}
				return false;
			}
			return false;
		}
		// Other source types fall back to the base comparison.
		return base.Equals(other);
	}
}
