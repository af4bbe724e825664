/*
 * Lays an edit's video and stream media sources end to end as timeline intervals, then places clip
 * incidents, segments and bookmarks against those intervals. Build resolves every source through
 * the asset locator and fills _mediaItems and IntervalsLine in the same order. It then subscribes
 * to each asset's state stream, whose updates reach UpdateMediaInfo on ArrangeScheduler to change
 * interval state and duration and re-lay the timeline. OnEditChanged runs its media diff under a
 * semaphore, appending, removing and reordering intervals to follow the edit's assets. Segment and
 * bookmark commands change both the timeline view models and Edit, then persist through
 * DataAggregator.Edits.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using DynamicData.Binding;
using DynamicData.Kernel;
using ReactiveUI;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Client.Controls.Timeline.ViewModels;
using Pelberia.Client.Media;
using Pelberia.Client.Media.Core.Lookup;
using Pelberia.Client.Media.Primitives;
using Pelberia.Client.Telemetry;
using Pelberia.Data;
using Pelberia.Data.Commands;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.Queries;
using Pelberia.Editor.Data;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.Infrastructure.Services.Media.Lookup;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Services.Media;
using Pelberia.Editor.Services.Sport;
using Pelberia.Editor.ViewModel.Model;
using Pelberia.Editor.ViewModel.Telemetry;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline;
using LanvaLix.Editor;
using LanvaLix.Tagging;
using SkiaSharp;
using Serilog;
using ApiAssets = LanvaLix.Assets;
using Pelberia.Asset.DownloadClient;
using Pelberia.Client.Media.Core.Contracts;
using Pelberia.Editor.Model.Extensions;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.Panels;

public abstract class TeamSourceEditTimelineBridgeBase : SourceEditTimelineBridgeBase
{
    /// <summary>
    /// Resolves batches of asset lookups with ProcessAsync; results are then read one by one from
    /// its Repository. It also supplies the cached hyper asset maps used for remote presence.
    /// </summary>
    private readonly IHyperManagerService _assetLocator;
    private readonly IMediaAssetInfoService _mediaAssetInfoService;
    private readonly IdFactory _idFactory;

    /// <summary>
    /// Holds one entry per stream interval, built in interval order. UpdateMediaInfo reads this
    /// list at the index the interval has among the stream intervals. Add and remove handlers
    /// change both lists together.
    /// </summary>
    private readonly List<PlaybackSourceData> _mediaItems = new();
    internal IEnumerable<PlaybackSourceData> MediaItems => _mediaItems;

    /// <summary>
    /// Lets only one media diff run at a time, so a second edit notification cannot diff against a
    /// _mediaItems list that a first one is still changing.
    /// </summary>
    private readonly SemaphoreSlim _editChangeSemaphore = new(1, 1);

    protected TeamSourceEditTimelineBridgeBase(CustomerEditState editState, IHyperManagerService assetLocator,
        IMediaAssetInfoService mediaAssetInfoService, ITagHierarchyRepository tagHierarchyRepository,
        IDataProvider dataProvider, IDataAggregator dataAggregator, IdFactory idFactory, ITagsInfoProvider tagsInfoProvider) : base(
        editState, tagHierarchyRepository, dataProvider, dataAggregator, tagsInfoProvider)
    {
        _assetLocator = assetLocator ?? throw new ArgumentNullException(nameof(assetLocator));
        _mediaAssetInfoService = mediaAssetInfoService ?? throw new ArgumentNullException(nameof(mediaAssetInfoService));
        _idFactory = idFactory;
    }

    public override void RefreshTimeline()
    {
        // Collapsed rows and the selected incident ids are captured before the rows are cleared,
        // so the previous selection can be handed to PopulateTimeline.
        HierarchyAssistant?.StoreCollapsedRowIds();
        var selectedIds = Timeline.Incidents.Where(x => x.IsSelected).Select(x => x.Id).ToImmutableHashSet();
        // The clear runs on ArrangeScheduler and stays in _inProgressWork until it ends.
        // ContinueWith without options removes it whatever way it completes. PopulateTimeline is
        // called at once, without awaiting the clear.
        var clearTask = Task.Factory.StartNew(ClearTimelineRows, CancellationToken.None, TaskCreationOptions.PreferFairness, ArrangeScheduler);
        _inProgressWork.Add(clearTask);
        clearTask.ContinueWith(t => _inProgressWork.Remove(clearTask));
        PopulateTimeline(selectedIds);
    }

    public override IPlaybackContent? GetPreviousPlaybackByInterval(IntervallineViewModel interval)
    {
        // Returns the stream item of the neighbouring interval. It returns null when the interval
        // is not in the line, sits at the edge, or its neighbour is not a stream interval. With
        // intervals [A,B,C], asking for the one before A gives index -1 and null.
        var idx = Timeline.IntervalsLine.IndexOf(interval);
        if (idx < 0)
            return null;

        var prevIntervalIndex = idx - 1;
        var prevInterval = prevIntervalIndex < 0 ? null : Timeline.IntervalsLine[prevIntervalIndex];
        var prevMediaInterval = prevInterval as StreamMediaIntervallineViewModel;
        return prevMediaInterval?.Item;
    }

    public override IPlaybackContent? GetNextPlaybackByInterval(IntervallineViewModel interval)
    {
        var idx = Timeline.IntervalsLine.IndexOf(interval);
        if (idx < 0)
            return null;

        var nextIntervalIndex = idx + 1;
        // For the last interval the next index equals Count, so null is returned rather than
        // indexing past the end.
        var nextInterval = nextIntervalIndex == Timeline.IntervalsLine.Count ? null : Timeline.IntervalsLine[nextIntervalIndex];
        var nextMediaInterval = nextInterval as StreamMediaIntervallineViewModel;
        return nextMediaInterval?.Item;
    }

    #region Timeline

    private async Task Build()
    {
        // Only video sources become timeline intervals: the stored timelines' Video sources and the
        // stream sources an edit made over its assets holds. A null MediaSources gives an empty
        // timeline.
        var segments = Edit.MediaSources?.Where(ms => ms.SourceType is MediaSourceType.Video or MediaSourceType.Stream).ToList() ?? Array.Empty<MediaSource>().ToList();
        // All assets are resolved in one batch, so each repository read below finds its result
        // already loaded.
        var mediaRefs = segments.Select(s => new HyperAssetLookup { AssetID = s.MediaIdentifier }).ToList();
        await _assetLocator.ProcessAsync(mediaRefs).ConfigureAwait(false);
        _mediaItems.Clear();
        foreach (var media in segments)
        {
            // Each segment gets its own playback source carrying its Mp4SegmentSettings, so two
            // segments of one asset become two intervals.
            var assetInfo = _assetLocator.Repository.Get(new HyperAssetLookup { AssetID = media.MediaIdentifier }) as MediaAssetInfo;
            _mediaItems.Add(new PlaybackSourceData(new SegmentStreamMediaPlaybackSource(assetInfo!, media.Mp4SegmentSettings), assetInfo!));
        }

        // Both durations are zeroed before loading and rebuilt from the new intervals by
        // SetDurationByIntervals below.
        Timeline.Timing.Duration = 0;
        Timeline.Timing.TotalDuration = 0;

        // Intervals are placed end to end, and the captured intPosition advances as Load
        // enumerates the lazy Select. Durations 30000 and 12000 give positions 0 and 30000,
        // leaving intPosition at 42000.
        double intPosition = 0;
        var intervals = _mediaItems.Select(lm =>
        {
            StreamMediaIntervallineViewModel mediaInterval;
            // Without segment settings the interval spans the whole asset and is left unlocked, so
            // later asset state updates may change its duration. A set slice keeps its own start
            // and duration and is locked.
            if (lm.PlaybackSource.Mp4SegmentSettings is null)
            {
                mediaInterval = new StreamMediaIntervallineViewModel(lm.PlaybackSource)
                {
                    Duration = lm.AssetInfo.Duration,
                    SegmentStartTime = 0,
                    IsDurationLocked = false,
                    Position = intPosition,
                    Segments = GetSegmentsData(lm.AssetInfo.SegmentProgress),
                };
            }
            else
            {
                mediaInterval = new StreamMediaIntervallineViewModel(lm.PlaybackSource)
                {
                    Duration = lm.PlaybackSource.Mp4SegmentSettings.Duration,
                    SegmentStartTime = lm.PlaybackSource.Mp4SegmentSettings.SegmentStartTime,
                    IsDurationLocked = true,
                    Position = intPosition,
                    Segments = GetSegmentsData(lm.AssetInfo.SegmentProgress),
                };
            }

            intPosition += mediaInterval.Duration;
            return mediaInterval;
        });
        Timeline.IntervalsLine.Load(intervals);

        foreach (var i in _mediaItems)
        {
            // Subscriptions start after the intervals are loaded, because their callbacks look up
            // the interval by its playback source.
            await SubscribeToMediaChanges(i);
        }

        Timeline.Timing.SetDurationByIntervals();
        // A rebuild starts with no selection carried over.
        PopulateTimeline(ImmutableHashSet<string>.Empty);
    }

    /// <summary>
    /// With rebuild false only the incident positions are recomputed against the intervals already
    /// in place.
    /// </summary>
    protected override async Task DoArrange(CancellationToken cancellation = default, bool rebuild = true)
    {
        if (rebuild)
        {
            await Build();
        }

        await ArrangeIncidents();
    }

    /// <summary>
    /// Incidents whose interval sits at an index below skipIntervals keep their position, because
    /// intervals before a changed one do not move. With skipIntervals 2, incidents in intervals 0
    /// and 1 are left alone and the rest are recomputed.
    /// </summary>
    protected Task ArrangeIncidents(int skipIntervals = 0)
    {
        return Task.Factory.StartNew(() =>
        {
            // The list is copied so that changes to Incidents during the loop cannot break the
            // enumeration.
            foreach (var incident in Timeline.Incidents.ToList())
            {
                var tag = GetItem(incident);
                if (tag is null)
                    continue;

                var interval = GetIntervalForClip(tag);
                if (Timeline.IntervalsLine.IndexOf(interval) >= skipIntervals)
                {
                    incident.Duration = Convert.ToDouble(tag.Duration ?? 0);
                    // The clip's playback start is mapped through its interval to an absolute
                    // timeline position; 0 is used when no interval matches.
                    incident.Position = interval?.GetTimelinePosition(tag.GetPlaybackStartTime()) ?? 0;
                }
            }

            // The incident index is rebuilt once, after every position has changed.
            Timeline.RebuildIncidentsIndex();
            Timeline.Timing.SetDurationByIntervals();
        }, CancellationToken.None, TaskCreationOptions.PreferFairness, ArrangeScheduler);
    }

    /// <summary>
    /// Segment model times are relative to their asset, so the timeline position is the parent
    /// interval position plus that offset. An interval at 30000 with a segment 5000–8000 gives
    /// 35000–38000.
    /// </summary>
    protected void ArrangeSegmentsAndBookmarks()
    {
        foreach (var segmentViewModel in Timeline.SegmentsLine.ToListSynced().OfType<TimelineSegmentViewModel>())
        {
            segmentViewModel.Position = segmentViewModel.ParentInterval.Position + segmentViewModel.Model.StartTime;
            segmentViewModel.EndPosition = segmentViewModel.ParentInterval.Position + segmentViewModel.Model.EndTime;
        }
    }

    #endregion

    #region Segments

    /// <summary>
    /// Segments whose asset has no interval are left out of the view but stay in the edit data.
    /// </summary>
    protected void LoadSegments()
    {
        Timeline.SegmentsLine.Clear();
        foreach (var segment in EditState.Data.Segments)
        {
            var interval = Timeline.IntervalsLine.OfType<StreamMediaIntervallineViewModel>()
                .FirstOrDefault(i => i.Item.AssetID == segment.AssetId);
            if (interval is not null)
            {
                var segmentVM = new TimelineSegmentViewModel(segment, interval);
                Timeline.SegmentsLine.Add(segmentVM);
                InitializeSegment(segmentVM);
            }
        }
    }

    /// <summary>
    /// Each time a position update finishes, the model's start and end are copied onto the matching
    /// Edit segment and all segments are persisted. The subscription is disposed along with the
    /// bridge's Disposables.
    /// </summary>
    private void InitializeSegment(TimelineSegmentViewModel segmentVM)
    {
        Observable.FromEventPattern<EventHandler<EventArgs>, EventArgs>(h => segmentVM.PositionUpdateFinished += h,
                h => segmentVM.PositionUpdateFinished -= h)
            .Subscribe(x =>
            {
                var editSegment = Edit.Segments.FirstOrDefault(s => s.Id == segmentVM.SegmentId);
                editSegment!.StartTime = segmentVM.Model.StartTime;
                editSegment!.EndTime = segmentVM.Model.EndTime;
                DataAggregator.Edits.UpdateSegments(EditState);
            })
            .DisposeWith(Disposables);
    }

    #endregion

    #region Bookmarks

    /// <summary>
    /// Bookmarks whose asset has no interval are not shown.
    /// </summary>
    protected void LoadBookmarks()
    {
        Timeline.Bookmarks.Clear();

        foreach (var bookmark in Edit.Bookmarks)
        {
            var interval = GetIntervalByAssetId(bookmark.AssetId);

            if (interval is not null)
            {
                var bookmarkVM = new TimelineBookmarkViewModel(bookmark, interval);
                Timeline.Bookmarks.Add(bookmarkVM);
            }
        }
    }

    protected async Task SaveBookmarksAsync()
    {
        await DataAggregator.Edits.UpdateBookmarks(EditState).ConfigureAwait(false);
    }

    #endregion

    #region Export

    /// <summary>
    /// Without fullMedia the base class exports the clips. With fullMedia and not selectedOnly,
    /// every media source is exported. Otherwise each selected clip is mapped to the media item
    /// that encloses it, and Distinct exports a source shared by several clips only once.
    /// </summary>
    public override IEnumerable<IExportContent> GetExportContent(bool selectedOnly = false, bool fullMedia = false)
    {
        if (!fullMedia)
            return base.GetExportContent(selectedOnly, false);

        if (!selectedOnly)
        {
            return MediaItems.Select(mi => mi.PlaybackSource).OfType<IExportContent>().ToArray();
        }

        var selectedItems = GetSelectedItems();
        var mediaSources = selectedItems.Select(GetSegmentForItem).Where(x => x != null).Distinct().ToArray();
        return MediaItems.Where(mi => mediaSources.Contains(mi)).Select(mi => mi.PlaybackSource).OfType<SegmentStreamMediaPlaybackSource>().ToArray();
    }

    /// <summary>
    /// The asset id comes from the clip's first HyperAsset clip source. If there is none, it comes
    /// from the first media source of the clip data. The media item must also enclose the clip's
    /// playback range.
    /// </summary>
    private PlaybackSourceData? GetSegmentForItem(CustomerClipRowBaseViewModel clip)
    {
        var content = clip.GetModel();
        var hlsSource = content.GetVideoSources(a => a.IsClip()).OfType<ApiAssets.HyperAsset>().FirstOrDefault();
        if (hlsSource is null)
        {
            var mediaSource = content.Data.CustomerClip.MediaSources?.FirstOrDefault();
            return MediaItems.FirstOrDefault(mi => mi.AssetInfo.AssetID == mediaSource?.MediaIdentifier && SegmentContains(clip, mi));
        }
        else
        {
            return MediaItems.FirstOrDefault(mi => mi.AssetInfo.AssetID == hlsSource.Asset.AssetId && SegmentContains(clip, mi));
        }
    }

    private static bool SegmentContains(CustomerClipRowBaseViewModel content, PlaybackSourceData segmentSource)
    {
        // Inclusive full containment: a source 10000–70000 holds a clip 20000–25000 but not one at
        // 65000–75000.
        return segmentSource.PlaybackSource.GetPlaybackStartTime() <= content.GetPlaybackStartTime() &&
               segmentSource.PlaybackSource.GetPlaybackEndTime() >= content.GetPlaybackEndTime();
    }

    #endregion

    #region Edit Changes

    public override async Task OnEditChanged(CustomerEditState model)
    {
        // The base handling runs outside the semaphore; only the media diff below is serialized.
        await base.OnEditChanged(model);
        
        await _editChangeSemaphore.WaitAsync();

        try
        {
            await HandleEditMediaChangesAsync(model);
        }
        finally
        {
            _editChangeSemaphore.Release();
        }
    }

    private async Task HandleEditMediaChangesAsync(CustomerEditState model)
    {
        // Assets are compared by id with PlaybackSourceData.Equals. Added are lookups with no
        // media item; removed are media items with no lookup.
        var lookups = model.Data.GetAssets().AsArray();
        var added = lookups.Where(lk => !_mediaItems.Any(mi => mi.Equals(lk))).ToList();
        var removed = _mediaItems.Where(mi => !lookups.Any(lk => mi.Equals(lk))).ToList();

        // The new state is set before the add and remove handlers run, so they persist segment and
        // bookmark changes against it.
        EditState = model;

        if (added.Any())
        {
            await Timeline.LoadingWhileAsync(() => OnMediaAddedAsync(added));
        }

        if (removed.Any())
        {
            await Timeline.LoadingWhileAsync(() => OnMediaRemovedAsync(removed));
        }

        var assets = Edit.GetAssets().ToList();
        var intervals = Timeline.IntervalsLine.OfType<StreamMediaIntervallineViewModel>().ToList();

        // After the add and remove, the edit assets and stream intervals are compared one to one.
        // A count mismatch, for example an added asset that stayed unresolved and got no interval,
        // is logged and the reorder is skipped.
        if (assets.Count != intervals.Count)
        {
            Log.Warning(
                "Failed to update Timeline view on Edit.Media change. Assets: {AssetsCount}, Intervals: {IntervalsCount}",
                assets.Count, intervals.Count);
            return;
        }

        var hasChanges = false;
        // Stops at the first position where interval order differs from asset order; if none
        // differs there is nothing to relayout.
        for (var i = 0; i < assets.Count; i++)
        {
            if (intervals.ElementAt(i).Item.AssetRef.Equals(assets.ElementAt(i)))
                continue;
            hasChanges = true;
            break;
        }

        if (!hasChanges)
            return;
        
        await Timeline.LoadingWhileAsync(async () =>
        {
            // Walking the assets from last to first and moving each match to the front leaves the
            // intervals in asset order. For assets [A,B,C] and intervals [C,A,B], C gives [C,A,B],
            // B gives [B,C,A], and A gives [A,B,C].
            for (var index = assets.Count - 1; index >= 0; index--)
            {
                var interval = intervals.FirstOrDefault(i => i.Item.AssetRef.Equals(assets.ElementAt(index)));
                if (intervals.Remove(interval!))
                {
                    intervals.Insert(0, interval!);
                }
            }

            // After the reload all positions change, so intervals, every incident, and the
            // segments are laid out again.
            Timeline.IntervalsLine.Load(intervals);
            Timeline.ArrangeIntervals();
            await ArrangeIncidents();
            ArrangeSegmentsAndBookmarks();
        });
    }
    
    public override IntervallineViewModel? GetIntervalForPlaybackContent(IPlaybackContent content)
    {
        if (content is not IStreamMediaContent streamContent)
            return null;

        // Matches on media mode and asset, and the content must fall inside the interval as
        // ContentInsideInterval decides.
        return Timeline.IntervalsLine.OfType<StreamMediaIntervallineViewModel>().FirstOrDefault(mi =>
            mi.Item.MediaMode == streamContent.MediaMode &&
            mi.Item.AssetRef.Equals(streamContent.GetMediaSource().AssetRef) && ContentInsideInterval(content, mi));
    }

    private StreamMediaIntervallineViewModel? GetIntervalByAssetId(string assetId)
    {
        return Timeline.IntervalsLine
            .OfType<StreamMediaIntervallineViewModel>()
            .FirstOrDefault(i => i.Item.AssetID == assetId);
    }

    /// <summary>
    /// Same matching as for playback content but without the media mode check; this is the interval
    /// incidents are positioned against.
    /// </summary>
    public IntervallineViewModel? GetIntervalForClip(CustomerClipRowBaseViewModel clip)
    {
        if (clip is not IStreamMediaContent streamContent)
            return null;

        return Timeline.IntervalsLine.OfType<StreamMediaIntervallineViewModel>().FirstOrDefault(mi =>
            mi.Item.AssetRef.Equals(streamContent.GetMediaSource().AssetRef) && ContentInsideInterval(clip, mi));
    }

    private bool ContentInsideInterval(IPlaybackContent content, StreamMediaIntervallineViewModel mi)
    {
        // An interval with an open start or end accepts any content. Otherwise the content's start
        // or its end inside the item's range is enough, so a partial overlap matches, unlike
        // SegmentContains.
        return mi.Item.StartTime is null || mi.Item.EndTime is null || (
            mi.Item.Contains(content.GetPlaybackStartTime()) ||
            mi.Item.Contains(content.GetPlaybackEndTime()));
    }

    public override IPlaybackContent? GetPlaybackContent(PositionInfo positionInfo)
    {
        // A position on a stream interval yields that whole media item; otherwise the incident's
        // item is returned.
        if (positionInfo.Interval is StreamMediaIntervallineViewModel interval)
            return interval.Item;

        return GetItem(positionInfo?.Incident);
    }

    #endregion

    #region Sources

    public class StreamMediaIntervallineViewModel : IntervallineSegmentedViewModel
    {
        public StreamMediaPlaybackSource Item { get; private set; }

        public StreamMediaIntervallineViewModel(StreamMediaPlaybackSource item)
        {
            Item = item;
        }
    }

    /// <summary>
    /// Equal to a lookup when the asset ids match ordinally. Two sources of one asset therefore
    /// both equal the same lookup, which is how the edit-change diff treats them.
    /// </summary>
    internal class PlaybackSourceData : IEquatable<IAssetLookup>
    {
        public StreamMediaPlaybackSource PlaybackSource { get; }
        public MediaAssetInfo AssetInfo { get; }

        public IAssetLookup AssetLookup => PlaybackSource?.AssetRef;

        public PlaybackSourceData(StreamMediaPlaybackSource playbackSource, MediaAssetInfo assetInfo)
        {
            PlaybackSource = playbackSource;
            AssetInfo = assetInfo;
        }

        public bool Equals(IAssetLookup? other)
        {
            return string.CompareOrdinal(AssetLookup?.AssetID, other?.AssetID) == 0;
        }
    }

    private async Task UpdateMediaInfo(StreamMediaPlaybackSource media, MediaAssetInfoStateNotification info)
    {
        var resetDuration = false;
        // The index among the stream intervals is used both for IntervalsLine and for _mediaItems
        // below.
        var idx = Timeline.IntervalsLine.OfType<StreamMediaIntervallineViewModel>().IndexOf(i => i.Item == media);
        if (idx < 0)
            return;
        // Segment durations here come from the variant whose stream id starts with the "video-"
        // prefix.
        var newSegmentsData = GetSegmentsData(info.State.Segments, "video-");
        var intervalViewModel = (Timeline.IntervalsLine[idx] as StreamMediaIntervallineViewModel)!;
        intervalViewModel.Segments = newSegmentsData;
        // A segments-only change updates the segment display and nothing else.
        if (!info.SegmentsStateOnlyChanged)
        {
            _mediaItems[idx].AssetInfo.Duration = info.State.Duration;

            if (info.State.Unresolved)
            {
                intervalViewModel.MediaState = IntervallineViewModel.MediaPresenceState.Invalid;
            }
            else
            {
                // New progress on a Partial interval means it is being captured again, so it moves
                // to Capturing.
                if (info.State.FileStatus == AssetFileStatus.Progress &&
                    intervalViewModel.MediaState == IntervallineViewModel.MediaPresenceState.Partial)
                {
                    intervalViewModel.MediaState = IntervallineViewModel.MediaPresenceState.Capturing;
                    resetDuration = true;
                }

                // Because && binds tighter than ||, this block runs for an unlocked,
                // not-in-progress Completed interval, and also for any Invalid interval.
                if (!intervalViewModel.IsDurationLocked && info.State.FileStatus != AssetFileStatus.Progress &&
                    intervalViewModel.MediaState == IntervallineViewModel.MediaPresenceState.Completed ||
                    intervalViewModel.MediaState == IntervallineViewModel.MediaPresenceState.Invalid)
                {
                    // Completed only when every segment is the original video; any other mix marks
                    // the interval Partial.
                    if (intervalViewModel.Segments.All(x => x.State == SegmentState.OriginalVideo))
                    {
                        intervalViewModel.MediaState = IntervallineViewModel.MediaPresenceState.Completed;
                    }
                    else
                    {
                        intervalViewModel.MediaState = IntervallineViewModel.MediaPresenceState.Partial;
                        resetDuration = true;
                    }
                }

                // A changed duration on an unlocked interval shifts every later interval.
                // Incidents are therefore recomputed from this index onward, and segments are
                // moved as well.
                if (!intervalViewModel.IsDurationLocked &&
                    !intervalViewModel.Duration.NearEquals(info.State.Duration))
                {
                    intervalViewModel.Duration = info.State.Duration;
                    resetDuration = true;
                    Timeline.ArrangeIntervals();
                    await ArrangeIncidents(idx);
                    ArrangeSegmentsAndBookmarks();
                }

                if (resetDuration)
                {
                    Timeline.Timing.SetDurationByIntervals();
                }
            }
        }
    }

    /// <summary>
    /// Unresolved assets get neither a media item nor an interval. New intervals cover whole assets
    /// and are appended after the current last interval, starting from its RawLength.
    /// </summary>
    private async Task OnMediaAddedAsync(List<IAssetLookup> added)
    {
        await _assetLocator.ProcessAsync(added).ConfigureAwait(false);
        var addedItems = new List<PlaybackSourceData>();
        foreach (var lookup in added)
        {
            var assetInfo = _assetLocator.Repository.Get(lookup) as MediaAssetInfo;
            if (!assetInfo!.Unresolved)
            {
                addedItems.Add(new PlaybackSourceData(new SegmentStreamMediaPlaybackSource(assetInfo, null), assetInfo));
            }
        }

        _mediaItems.AddRange(addedItems);

        var lastInterval = Timeline.IntervalsLine.LastOrDefault();
        var intPosition = lastInterval is null ? 0 : lastInterval.RawLength;
        var intervals = addedItems.Select(lm =>
        {
            var mediaInterval = new StreamMediaIntervallineViewModel(lm.PlaybackSource)
            {
                Duration = lm.AssetInfo.Duration,
                Position = intPosition,
                Segments = GetSegmentsData(lm.AssetInfo.SegmentProgress),
            };

            intPosition += mediaInterval.Duration;
            return mediaInterval;
        }).ToList();
        Timeline.IntervalsLine.AddRange(intervals);

        foreach (var item in addedItems)
        {
            await SubscribeToMediaChanges(item);
        }

        Timeline.Timing.SetDurationByIntervals();
    }

    private async Task OnMediaRemovedAsync(List<PlaybackSourceData> removed)
    {
        // Tracks the lowest index a removal happened at, so incidents before it keep their
        // positions. Removing intervals found at 3 and then 1 leaves 1.
        var startingIntevalIndex = Timeline.IntervalsLine.Count;
        foreach (var item in removed)
        {
            // The media item is dropped even when no interval is found for it.
            _mediaItems.Remove(item);

            var intervalToRemove = GetIntervalByAssetId(item.AssetLookup.AssetID);
            if (intervalToRemove is null) continue;
            var intervalIndex = Timeline.IntervalsLine.IndexOf(intervalToRemove);
            Timeline.IntervalsLine.Remove(intervalToRemove);
            startingIntevalIndex = Math.Min(startingIntevalIndex, intervalIndex);


            // Segments on the removed interval are taken out of the view and out of Edit, and the
            // edit is persisted after each one.
            var segmentsToRemove = Timeline.SegmentsLine.ToListSynced().Where(s => s.ParentInterval == intervalToRemove).ToList();
            if (segmentsToRemove.Any())
            {
                foreach (var segmentToRemove in segmentsToRemove)
                {
                    Timeline.SegmentsLine.Remove(segmentToRemove);
                    Edit.Segments.RemoveAll(x => x.Id == segmentToRemove.SegmentId);
                    await DataAggregator.Edits.UpdateSegments(EditState);
                }
            }
            
            // Bookmarks on the removed asset are removed from both places and saved once per
            // interval.
            var bookmarksToRemove = Timeline.Bookmarks.ToListSynced().Where(b => b.AssetId == intervalToRemove.Item.AssetID).ToList();
            if (bookmarksToRemove.Any())
            {
                foreach (var bookmarkToRemove in bookmarksToRemove)
                {
                    Timeline.Bookmarks.Remove(bookmarkToRemove);
                    Edit.Bookmarks.RemoveAll(x => x.Id == bookmarkToRemove.Id);
                }

                await SaveBookmarksAsync();
            }
        }

        // Removal leaves gaps, so the remaining intervals are re-laid before incidents from the
        // lowest removed index are moved.
        Timeline.ArrangeIntervals();
        Timeline.Timing.SetDurationByIntervals();
        await ArrangeIncidents(startingIntevalIndex);
        ArrangeSegmentsAndBookmarks();
    }

    /// <summary>
    /// Sets up two subscriptions. If a cached map exists, its remote stream sets the interval's
    /// remote presence. The state stream first updates the shared asset info, then queues
    /// UpdateMediaInfo on ArrangeScheduler without awaiting it. All work is synchronous, so a
    /// completed task is returned.
    /// </summary>
    private Task SubscribeToMediaChanges(PlaybackSourceData media)
    {
        var hyperAssetMap = _assetLocator.TryGetCachedHyperAssetMapEx(media.AssetInfo.AssetID);
        if (hyperAssetMap is not null)
        {
            hyperAssetMap.Remote
                .Subscribe(mapItem =>
                {
                    var interval = Timeline.IntervalsLine.OfType<StreamMediaIntervallineViewModel>()
                        .FirstOrDefault(i => i.Item == media.PlaybackSource);
                    if (interval is not null)
                    {
                        interval.IsPresentRemotely = mapItem.IsFullInstance;
                    }
                })
                .DisposeWith(Disposables);
        }

        _mediaAssetInfoService.GetMediaAssetInfoStateObservable(media.AssetInfo.AssetID)
            .Subscribe(info =>
            {
                media.AssetInfo.UpdateFromState(info);
                Task.Factory.StartNew(() => UpdateMediaInfo(media.PlaybackSource, info), CancellationToken.None,
                    TaskCreationOptions.PreferFairness, ArrangeScheduler);
            })
            .DisposeWith(Disposables);

        return Task.CompletedTask;
    }

    /// <summary>
    /// Builds one display entry per segment group. The duration comes from the first variant whose
    /// stream id starts with the prefix; with a null prefix the empty prefix matches the first
    /// variant. Null segments give an empty collection.
    /// </summary>
    private static ObservableCollectionExtended<SegmentDisplayData> GetSegmentsData(AssetDownloader.SegmentGroup[]? segments, string? streamPrefix = null)
    {
        var segmentsData = segments?.Select(group => new SegmentDisplayData
        {
            State = GetSegmentState(group),
            DurationInMs = group.Variants.Find(v =>
                (v.StreamId ?? string.Empty).StartsWith(streamPrefix ?? string.Empty, StringComparison.Ordinal))?.Duration ?? 0
        }) ?? Enumerable.Empty<SegmentDisplayData>();

        return new ObservableCollectionExtended<SegmentDisplayData>(segmentsData);
    }

    private static SegmentState GetSegmentState(AssetDownloader.SegmentGroup group)
    {
        // Any missing variant file makes the group NotStarted. A group with no variants passes
        // both checks and counts as OriginalVideo.
        if (!group.Variants.All(variant => variant.FileExists))
            return SegmentState.NotStarted;

        if (group.Variants.All(variant => variant is OriginalVideoSegment))
            return SegmentState.OriginalVideo;

        return SegmentState.Finished;
    }

    #endregion

    #region Segments

    public override bool CanCreateTimelineSegmentAtPosition(double position)
    {
        // The position is converted to a time within the asset under it.
        var interval = (StreamMediaIntervallineViewModel?)GetIntervalAtPosition(position, out var assetPosition);
        if (interval is null)
            return false;

        var nextSegment = GetNextTimelineSegment(assetPosition, interval.Item.AssetID);
        var overlappingSegment = GetSegmentAtPosition(assetPosition, interval.Item.AssetID);
        var minimumSegmentDuration = 1000; // ms
        // Refuses when less than 1000 ms of asset remain, the next segment starts within 1000 ms,
        // or the segment under the position began less than 1000 ms earlier. With an interval
        // 60000 long, position 59500 leaves 500 and is refused.
        if (interval.Duration - assetPosition < minimumSegmentDuration ||
            (nextSegment != null && nextSegment.StartTime - assetPosition < minimumSegmentDuration) ||
            (overlappingSegment != null && assetPosition - overlappingSegment.StartTime < minimumSegmentDuration))
            return false;

        return true;
    }

    public override bool CanCreateTimelineSegmentAtCurrentPosition()
    {
        return CanCreateTimelineSegmentAtPosition(Timeline.Timing.Position);
    }

    public override async Task EditSegmentAsync(TimelineSegmentViewModel segment, string modelTypeId, string name, SKColor color)
    {
        segment.Model.TypeId = modelTypeId;
        segment.Name = name;
        segment.Color = color;

        // The view model changes are written back by persisting the whole edit's segments.
        await DataAggregator.Edits.UpdateSegments(EditState).ConfigureAwait(false);
    }

    public override async Task DeleteTimelineSegmentAsync(TimelineSegmentViewModel segment)
    {
        Edit.Segments.RemoveAll(s => s.Id == segment.SegmentId);
        Timeline.SegmentsLine.Remove(segment);

        await DataAggregator.Edits.UpdateSegments(EditState).ConfigureAwait(false);
    }

    /// <summary>Milliseconds around an existing bookmark within which no new one is added.</summary>
    private const ulong BookmarkNearTimeTolerance = 500;

    public override async Task CreateTimelineBookmarkAtPositionAsync(double position)
    {
        var interval = (StreamMediaIntervallineViewModel?)GetIntervalAtPosition(position, out var assetPosition);
        if (interval is null)
            return;

        // The asset position is truncated to whole milliseconds. No bookmark is added within the
        // tolerance of an existing one.
        var time = (ulong)assetPosition;
        if (Edit.Bookmarks.Any(bm => bm.IsBookmarkNearTime(time, BookmarkNearTimeTolerance)))
            return;

        var bookmark = new Bookmark
        {
            Id = _idFactory.CreateId(),
            AssetId = interval.Item.AssetID,
            Time = time
        };
        var tbm = new TimelineBookmarkViewModel(bookmark, interval);
        Timeline.Bookmarks.Add(tbm);
        Edit.Bookmarks.Add(bookmark);

        await SaveBookmarksAsync().ConfigureAwait(false);
    }

    public override async Task DeleteTimelineBookmarkAsync(BookmarkViewModel bookmark)
    {
        Timeline.Bookmarks.Remove(bookmark);
        Edit.Bookmarks.RemoveAll(x => x.Id == bookmark.Id);

        await SaveBookmarksAsync().ConfigureAwait(false);
    }

    public override async Task<Segment?> CreateTimelineSegmentAtPositionAsync(SegmentTypeGenericModel segmentType, double position, double? currentViewEndTime)
    {
        using var activity =
            OpenTelemetryClient.Instance.StartActivity(Keys.Activities.Edit.AddSegment);
        // Any segment under the position is cut to end 1 ms before the new start. The new end is 1
        // ms before the next segment's start, or the interval duration if there is none, capped by
        // the view end minus the interval position. For an interval at 0, a start at 20000, a next
        // segment at 45000 and a view end of 40000, the end is 40000.
        var interval = (StreamMediaIntervallineViewModel?)GetIntervalAtPosition(position, out var assetPosition);
        var nextSegment = GetNextTimelineSegment(assetPosition, interval.Item.AssetID);
        var overlappingSegment = GetSegmentAtPosition(assetPosition, interval.Item.AssetID);
        var startPosition = (ulong)assetPosition;
        var minimumSegmentDuration = 1ul;

        if (overlappingSegment is not null)
        {
            overlappingSegment.EndTime = startPosition - minimumSegmentDuration;
            Timeline.SegmentsLine.First(s => s.SegmentId == overlappingSegment.Id).EndPosition = interval.Position + overlappingSegment.EndTime;
        }
        
        var duration = nextSegment != null
            ? nextSegment.StartTime - minimumSegmentDuration
            : (ulong)interval.Duration;
        if (currentViewEndTime.HasValue)
        {
            var maxDuration = currentViewEndTime.Value - interval.Position;
            if (duration > maxDuration)
            {
                duration = (ulong)maxDuration;
            }
        }
        var segment = new Segment
        {
            Id = _idFactory.CreateId(),
            TypeId = segmentType.Id,
            AssetId = interval.Item.AssetID,
            Color = segmentType.Color,
            StartTime = startPosition,
            EndTime = duration,
            Name = segmentType.Name
        };
        var tbm = new TimelineSegmentViewModel(segment, interval);
        // The segment is added to the view, wired for drag updates, added to the edit data, and
        // then persisted.
        Timeline.SegmentsLine.Add(tbm);
        InitializeSegment(tbm);
        EditState.Data.Segments.Add(segment);
        await DataAggregator.Edits.UpdateSegments(EditState).ConfigureAwait(false);
        activity?.SetStatus(System.Diagnostics.ActivityStatusCode.Ok);
        return segment;
    }

    /// <summary>
    /// The end of the visible time range is passed as the cap on the new segment's end.
    /// </summary>
    public override Task<Segment?> CreateTimelineSegmentAtCurrentPositionAsync(SegmentTypeGenericModel segmentType)
    {
        var range = Timeline.Scroll.GetCurrentViewTimeRange();
        return CreateTimelineSegmentAtPositionAsync(segmentType, Timeline.Timing.Position, range.To.TotalMilliseconds);
    }

    private Segment? GetSegmentAtPosition(double assetPosition, string parentAssetId)
    {
        // Inclusive on both ends, so a position exactly at a segment's end still counts as inside
        // it.
        return EditState.Data.Segments.FirstOrDefault(s =>
            s.AssetId == parentAssetId && s.StartTime <= assetPosition && assetPosition <= s.EndTime);
    }

    private Segment? GetNextTimelineSegment(double position, string parentAssetId)
    {
        // Returns the earliest segment of the asset that starts strictly after the position.
        return EditState.Data.Segments
            .Where(s => s.AssetId == parentAssetId)
            .OrderBy(s => s.StartTime)
            .FirstOrDefault(s => s.StartTime > position);
    }

    #endregion

    #region Incidents

    internal override CustomerClipIncidentViewModel CreateIncidentViewModel(CustomerClipRowBaseViewModel clip,
        RowViewModel groupRow, EventTag? sourceTag)
    {
        // The interval is looked up once here, and the position subscriptions below keep using it.
        var interval = GetIntervalForClip(clip);
        var incident = new TimelineClipIncidentViewModel(Timeline, clip, groupRow,
            GetToolTipData, sourceTag)
        {
            #region Properties

            IsEnabled = (clip.SportsData as IEnabledSportsContent)?.IsEnabled ?? true,
            Duration = Convert.ToDouble(clip.Duration ?? 0),
            Position = interval?.GetTimelinePosition(clip.GetPlaybackStartTime()) ?? 0,
            IsLive = clip is IStreamPlaybackLiveState { IsLive: true },
            IsFlagged = clip.IsFlagged,
            IsUnread = clip.HasUnreadMessages,
            HasMessages = clip.HasMessages,

            #endregion
        };


        #region Siblings etc.

        UpdateIncidentSiblings(clip, incident);

        #endregion

        #region Events

        // While the clip is live its duration is left as is; once it is no longer live the
        // duration is taken from the clip.
        clip.PropertyChangedNotificationStream()
            .Where(p => p == nameof(clip.EndTime) || p == nameof(IStreamPlaybackLiveState.IsLive))
            .Subscribe(_ =>
            {
                incident.IsLive = clip is IStreamPlaybackLiveState { IsLive: true };
                if (!incident.IsLive)
                {
                    incident.Duration = Convert.ToDouble(clip.Duration ?? 0);
                }
            }).DisposeWith(Disposables);

        // Changes to start or trim times recompute the duration and map the playback start through
        // the captured interval.
        Disposables.Add(clip.WhenAnyValue(
                    _ => _.StartTime,
                    _ => _.TrimInTime,
                    _ => _.TrimOutTime)
                .Subscribe(_ =>
                {
                    incident.Duration = Convert.ToDouble(clip.Duration ?? 0);
                    incident.Position = interval?.GetTimelinePosition(clip.GetPlaybackStartTime()) ?? 0;
                }));

        Disposables.Add(clip.WhenAnyValue(_ => _.IsFlagged)
            .Subscribe(_ => { incident.IsFlagged = clip.IsFlagged; }));

        Disposables.Add(clip.WhenAnyValue(_ => _.HasUnreadMessages)
            .Subscribe(_ => { incident.IsUnread = clip.HasUnreadMessages; }));

        Disposables.Add(clip.WhenAnyValue(_ => _.HasMessages)
            .Subscribe(_ => { incident.HasMessages = clip.HasMessages; }));

        #endregion

        return incident;
    }

    internal override CustomerClipTooltipData GetToolTipData(CustomerClipState data)
    {
        var tooltipData = base.GetToolTipData(data);
        // The tooltip shows the clip's segment, with the color parsed from the segment's stored
        // string.
        var segment = data.GetSegmentForClip(EditState);
        if (segment is not null)
        {
            tooltipData.Segment = new TooltipSegmentData(segment.Name, SKColor.Parse(segment.Color));
        }

        return tooltipData;
    }

    #endregion
}
