/*
 * Lays a source edit's clips out on a segmented timeline. Clips are grouped by their full-length
 * video file into SegmentMediaViewModel segments placed end to end, and each clip is positioned
 * relative to its own segment. Init runs the base setup, gives every segment a start time and a
 * one-based order, and attaches clips to segments. DoArrange then builds the intervals line, score
 * line, game clock line, hierarchy rows and skip blocks on ArrangeScheduler. Incidents follow
 * later clip changes through subscriptions held in Disposables. Navigation, playback lookup and
 * export all read the segment list cached by Segments.
 */
using Avalonia.Controls;
using DynamicData;
using DynamicData.List;
using ReactiveUI;
using Serilog;
using Splat.ModeDetection;
using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Data;
using Pelberia.Data.Commands;
using Pelberia.Data.Queries;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Model.Content;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Model.Playback;
using Pelberia.Editor.Model.Services.Interfaces;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Services.Sport;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Model;
using Pelberia.Editor.ViewModel.Timeline;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline;
using LanvaLix.Assets;
using LanvaLix.Editor;
using LanvaLix.Tagging;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Reactive.Disposables;
using TagHierarchy = Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy.TagHierarchy;

namespace Pelberia.Editor.ViewModel.Panels;

public sealed class SynergySourceEditTimelineBridge(CustomerEditState editState,
    IDataProvider dataProvider, 
    IDataAggregator dataAggregator,
    IStorageLocator storageLocator,
    IAppConfigurationService? appConfigurationService,
    ITagHierarchyRepository tagHierarchyRepository,
    IScopeAccessProvider scopeAccess,
    ITagsInfoProvider? tagsInfoProvider) 
    : SourceEditTimelineBridgeBase(editState, tagHierarchyRepository, dataProvider, dataAggregator, tagsInfoProvider),
        ITimelineBridgeWithPerspectives
{

    private readonly IStorageLocator _storageLocator = storageLocator;
    private readonly IAppConfigurationService _appConfigurationService = appConfigurationService;
    private readonly IScopeAccessProvider _scopeAccess = scopeAccess;

    /// <summary>
    /// Null until Segments is first read; after that it holds the list built from the clips present
    /// at that moment and is not rebuilt when clips are added later.
    /// </summary>
    private IEnumerable<SegmentMediaViewModel>? _segments;
    private IEnumerable<SegmentMediaViewModel> Segments 
    { 
        get 
        { 
            if (_segments == null) 
            { 
                // If no clip has a non-clip angle, the getter throws and leaves the cache null, so
                // the next read tries again.
                if (!Clips.Any(i => i.GetModel().Data.Angles.Any(a => !a.IsClip()))) //Quick fix for issue where occasionally an edit would have no matching angles
                { 
                    throw new ReportableException("Full Game is currently not available. Please try again later."); 
                } 

                // Each clip contributes its first MediaFile source and clips without one are
                // dropped. Clips sharing a file collapse into one segment through
                // MediaFileComparer, and segments keep the order in which their files first appear
                // in Clips.
                _segments = new MediaFileComparer() is var comparer ? Clips.Select(i => GetVideoSource(i)).Where(mf => mf != null)!.Distinct(comparer).Select(mf => new SegmentMediaViewModel(_storageLocator, _appConfigurationService, mf!)).ToList() : null; 
            } 
            return _segments; 
        } 
    }

    /// <summary>
    /// Passes the configured delivery host and the scope's high-quality flag to the model and
    /// returns null when no source is a MediaFile.
    /// </summary>
    private MediaFile? GetVideoSource(CustomerClipRowBaseViewModel clip)
    {
        return clip.GetModel().GetVideoSources(_appConfigurationService.VideoDeliveryHost, _scopeAccess.HighQualityVideo, false).OfType<MediaFile>().FirstOrDefault();
    }

    /// <summary>
    /// True only when the edit's extended data has a "playerID" entry whose string form is not
    /// blank. CreateSkipBlocks does nothing without it.
    /// </summary>
    public bool HasPlayerContext => Edit?.Extended is not null && 
        Edit.Extended.ContainsKey("playerID") && 
        !string.IsNullOrWhiteSpace(Edit.Extended["playerID"].ToString());

    private TimelineSourceEditPerspectiveBase? _selectedRowPerspective;

    public override async Task Init<TimelineViewModel>(IEnumerable<CustomerClipRowBaseViewModel> clips, TimelineViewModel timeline)
    {
        await base.Init(clips, timeline);

        // Starting at -1 means the first segment has no predecessor. Each later segment starts
        // where the previous one ends. For durations 30, 45 and 20, the start times are 0, 30 and
        // 75 and the orders are 1, 2 and 3. ElementAt reads the cached list, so it sees the start
        // times already set in this loop.
        var segmentIndex = -1;
        Segments.ToList().ForEach(s =>
        {
            var previousSegment = segmentIndex > -1 ? Segments.ElementAt(segmentIndex) : null;
            s.SequenceStartTime = previousSegment is null ? 0 : previousSegment.SequenceStartTime + previousSegment.Duration;
            s.SegmentOrder = (uint)(++segmentIndex + 1);
        });

        // The index passed is one-based so it matches the SegmentOrder set above. Clips whose file
        // matches no cached segment get no segment source.
        foreach (var clip in Clips.OfType<ITimelineClipViewModel>())
        {
            var segment = GetSegmentForItem(clip as CustomerClipRowBaseViewModel);
            if (segment != null)
            {
                clip.SetSegmentSource(segment as ISegmentMediaSource, Segments.ToList().IndexOf(segment) + 1);
            }
        }
    }

    /// <summary>
    /// IsEnabled comes first from the clip's own enabled sports data, then from its segment, and is
    /// true when neither exists. Position is the clip's start within its segment, not on the whole
    /// sequence.
    /// </summary>
    internal override CustomerClipIncidentViewModel CreateIncidentViewModel(CustomerClipRowBaseViewModel clip, RowViewModel groupRow, EventTag sourceTag)
    {
        var segmentedClip = clip as ITimelineClipViewModel;
        var segment = segmentedClip!.SegmentVideo as SegmentMediaViewModel;
        var incident = new TimelineClipIncidentViewModel(Timeline, clip, groupRow, GetToolTipData, sourceTag)
        {
            IsEnabled = (clip.SportsData as IEnabledSportsContent)?.IsEnabled ?? segment?.IsEnabled ?? true,
            Position = segmentedClip.GetPlaybackStartTimeInSegment(),
            Duration = clip.GetPlaybackDuration(),
            IsLive = clip is IStreamPlaybackLiveState stream && stream.IsLive,
            IsFlagged = clip.IsFlagged,
            IsUnread = clip.HasUnreadMessages,
            HasMessages = clip.HasMessages
        };

        UpdateIncidentSiblings(clip, incident);

        // The duration is refreshed only when the clip is not live, so a live incident keeps its
        // previous duration until the stream stops being live.
        clip.PropertyChangedNotificationStream().Where(p => p == nameof(CustomerClipRowBaseViewModel.EndTime) || p == nameof(IStreamPlaybackLiveState.IsLive))
            .Subscribe(_ =>
            {
                incident.IsLive = clip is IStreamPlaybackLiveState stream && stream.IsLive;
                if (!incident.IsLive)
                {
                    incident.Duration = clip.GetPlaybackDuration();
                }
            }).DisposeWith(Disposables);

        // Changing the start or either trim point moves the incident and resizes it together.
        clip.WhenAnyValue(_ => _.StartTime, _ => _.TrimInTime, _ => _.TrimOutTime).Subscribe(a =>
        {
            incident.Duration = clip.GetPlaybackDuration();
            incident.Position = Convert.ToDouble(segmentedClip.GetPlaybackStartTimeInSegment());
        }).DisposeWith(Disposables);

        clip.WhenAnyValue(_ => _.IsFlagged).Subscribe(a => incident.IsFlagged = clip.IsFlagged).DisposeWith(Disposables);
        clip.WhenAnyValue(_ => _.HasUnreadMessages).Subscribe(a => incident.IsUnread = clip.HasUnreadMessages).DisposeWith(Disposables);
        clip.WhenAnyValue(_ => _.HasMessages).Subscribe(a => incident.HasMessages = clip.HasMessages).DisposeWith(Disposables);

        return incident;
    }

    /// <summary>
    /// Wraps a segment as an interval-line entry. IsEnabled exposes the segment's flag so
    /// previous/next navigation can skip disabled segments.
    /// </summary>
    internal class MediaSegmentIntervallineViewModel(SegmentMediaViewModel item) : IntervallineViewModel
    {
        public SegmentMediaViewModel Item { get; private set; } = item;

        public bool IsEnabled => Item.IsEnabled;
    }

    internal class ScoreInfo(uint homeScore, uint awayScore, ulong position)
    {
        public uint HomeScore { get; private set; } = homeScore;
        public uint AwayScore { get; private set; } = awayScore;
        public ulong Position { get; private set; } = position;

    }

    private void CreateScoreline()
    {
        List<ScoreInfo> scores = [.. Clips.OfType<ITimelineClipViewModel>().Where(c => c.SportsData is IGameScoreSportsContent sportsContent && sportsContent.ScoreSets is not null)
             .SelectMany(c => (c.SportsData as IGameScoreSportsContent)!.ScoreSets.Select(ss => new ScoreInfo(ss.Item1, ss.Item2, c.GetPlaybackEndTimeInSegment())))];

        Timeline.ScoreLine = scores.Zip(scores.Skip(1), (first, second) => (first: first, second: second))
            .Where(p => (p.first.HomeScore >= 0 || p.first.AwayScore >= 0) && (p.first.HomeScore < p.second.HomeScore || p.first.AwayScore < p.second.AwayScore))
            .Select(p => new ScoreViewModel(Convert.ToDouble(p.second.Position), p.second.HomeScore, p.second.AwayScore)).ToList().AsReadOnly();
    }

    /// <summary>
    /// Rounds a clock reading up to a whole minute and keeps its period and timeline position. Only
    /// the time-of-day parts of TimeRounded are read later.
    /// </summary>
    internal class ClockInfo
    {
        public DateTime TimeRounded { get; private set; }
        public uint Period { get; private set; }
        public double Position { get; private set; }

        /// <summary>
        /// True when the rounded time has zero minutes and zero seconds, such as a clock of 0.
        /// Those entries are dropped from the clock line.
        /// </summary>
        public bool IsFinalForPeriod => TimeRounded.Minute == 0 && TimeRounded.Second == 0;

        public ClockInfo(IGameClockSportsContent clockContent, double position)
        {
            var clockTimeSpan = TimeSpan.FromSeconds(clockContent.Clock!.GetValueOrDefault());
            var t = new DateTime(9999, 1, 1, clockTimeSpan.Hours, clockTimeSpan.Minutes, 0);
            // A reading of 125.3 seconds is 2:05.3, which becomes 3:00. A reading of exactly 120
            // stays 2:00.
            if (clockTimeSpan.Seconds > 0 || clockTimeSpan.Milliseconds > 0) //round up to the next minute
            {
                t = t.AddMinutes(1.0);
            }
            TimeRounded = t;
            Period = clockContent.Period.GetValueOrDefault();
            Position = position;
        }

        public override int GetHashCode()
        {
            // Hashes exactly the two fields the comparer compares, so entries the comparer treats
            // as equal also hash equal.
            return Period.GetHashCode() * 7 ^ TimeRounded.Minute.GetHashCode() * 23;
        }
    }

    internal class ClockInfoComparer : IEqualityComparer<ClockInfo>
    {
        /// <summary>
        /// Two entries are duplicates when they share a period and a rounded minute. Distinct keeps
        /// the first one, so the earliest clip in Clips order supplies the position.
        /// </summary>
        public bool Equals(ClockInfo? x, ClockInfo? y)
        {
            return x!.Period == y!.Period && x.TimeRounded.Minute == y.TimeRounded.Minute;
        }

        public int GetHashCode(ClockInfo obj)
        {
            return obj.GetHashCode();
        }
    }

    /// <summary>
    /// Sets the period count first, then appends one clock mark per distinct period/minute among
    /// clips that have both period and clock values. ConfigureAwait(true) makes the rest run back
    /// on the captured context, which inside DoArrange is the arrange task's scheduler.
    /// </summary>
    private async Task CreateGameClockLine()
    {
        var comparer = new ClockInfoComparer();

        var gamePeriodsCount = 
            await GetGamePeriodsCount(Clips.Select(c => c.GetModel()), DataProvider).ConfigureAwait(true);

        List<ClockInfo> clockInfoCollection =
                        [.. Clips.OfType<ITimelineClipViewModel>().Where(c => c.SportsData is IGameClockSportsContent game &&
                            game.Period.HasValue && game.Clock.HasValue)
                        .Select(c => new ClockInfo(c.SportsData as IGameClockSportsContent, c.GetPlaybackStartTimeInSegment()))
                        .Where(ci => !ci.IsFinalForPeriod).Distinct(comparer)];
        Timeline.PeriodsCount = gamePeriodsCount;
        Timeline.GameClockLine.AddRange(clockInfoCollection.Select(ci =>
        {
            var position = ci.Position;
            var time = ci.TimeRounded;
            var period = ci.Period;
            var timeString = GetHeaderString(gamePeriodsCount, ci.Period);
            // Rounding leaves seconds at zero, so a rounded time of 3:00 yields "-3:00". Minutes
            // are not padded, and seconds always have two digits.
            var timerString = '-' + string.Join(':', [

                ci.TimeRounded.Minute.ToString(),
                                                        ci.TimeRounded.Second.ToString("D2")]);
            return new ClockViewModel(position, time, period, timeString, timerString);
        }));
    }

    /// <summary>
    /// Needs incidents to exist, so DoArrange calls it after PopulateTimeline. For each segment, it
    /// looks at the clips whose video sources include that segment's file.
    /// </summary>
    private void CreateSkipBlocks()
    {
        if (!HasPlayerContext) return;

        foreach (var segment in Segments)
        {
            var itemsPerSegment = Clips.Where(i => i.GetModel().GetVideoSources().OfType<MediaFile>().Any(segment.Equals)).ToArray();
            
            // Segments with no explicitly disabled clip are skipped entirely, including the
            // IsEnabled update at the end.
            if (!itemsPerSegment.Any(c => (c.SportsData is IEnabledSportsContent ems) && !ems.IsEnabled)) continue;

            var incidents = itemsPerSegment.Select(c => GetIncidentForItem(c)).Where(i => i is not null).OfType<CustomerClipIncidentViewModel>().ToArray();
            // Keeps the disabled clips' incidents that overlap no enabled incident, treating
            // Position as the start and RawLength as the end.
            var gamePlaySkipped = itemsPerSegment.Where(c => c.SportsData is IEnabledSportsContent s && !s.IsEnabled).
                Select(c => GetIncidentForItem(c)).
                Where(incident=> incident is not null && !incidents.Where(i=>i.IsEnabled).Any(i=> i.Position < incident.RawLength && i.RawLength > incident.Position)).ToList();


            if (gamePlaySkipped.Any())
            {
                // If an enabled incident starts before the earliest skipped start, that start
                // becomes the segment's TrimOutTime. If one starts after the latest skipped end,
                // that end becomes TrimInTime. With skipped play over 100–300 and enabled
                // incidents at 50 and 400, TrimOutTime becomes 100 and TrimInTime becomes 300.
                var gameStart = Convert.ToUInt64(gamePlaySkipped.Min(i=>i.Position));
                if (incidents.Any(i => i.IsEnabled && i.Position < gameStart))
                {
                    segment.TrimOutTime = gameStart;
                }

                var gameEnd = Convert.ToUInt64(gamePlaySkipped.Max(i=>i.RawLength));
                if (incidents.Any(i => i.IsEnabled && i.Position > gameEnd))
                {
                    segment.TrimInTime = gameEnd;
                }
            }

            // Clips without enabled sports data do not count toward enabling the segment.
            segment.IsEnabled = itemsPerSegment.Any(c => c.SportsData is IEnabledSportsContent ems && ems.IsEnabled);
        }
    }

    /// <summary>
    /// First matches the clip's non-clip-angle files against the cached segments with
    /// MediaFileComparer. If the clip has none, it falls back to the customer event's video source
    /// compared with Equals. It returns null when neither matches. The row must not be null.
    /// </summary>
    private MediaFileSegment? GetSegmentForItem(CustomerClipRowBaseViewModel? row)
    {
        var editorClip = row!.GetModel().Data!;
        var comparer = new MediaFileComparer();
        var segments = editorClip.GetVideoSources(a => !a.IsClip()).OfType<MediaFile>().Select(mf => new MediaFileSegment(mf)).ToArray();
        if (segments.Any())
        {
            return Segments.OfType<MediaFileSegment>().FirstOrDefault(seg => segments.Contains(seg, comparer));
        }

        if (editorClip.CustomerEvent?.VideoSource is MediaFile videoSource)
        {
            return Segments.OfType<MediaFileSegment>().FirstOrDefault(seg => seg.Equals(videoSource));
        }
        return null;
    }

    /// <summary>
    /// Each interval mirrors its segment's download progress through a subscription owned by
    /// Timeline.Disposables. The total duration is summed from the cached Segments, not from the
    /// argument.
    /// </summary>
    private void CreateIntervalsLine(IEnumerable<SegmentMediaViewModel> segments)
    {
        foreach (var segment in segments)
        {
            var vm = new MediaSegmentIntervallineViewModel(segment)
            {
                Position = segment.SequenceStartTime,
                Duration = segment.Duration
            };

            segment.WhenAnyValue(i => i.DownloadProgress).Subscribe(value =>
            {
                vm.SyncProgress = value;
            }).DisposeWith(Timeline.Disposables);

            Timeline.IntervalsLine.Add(vm);
        }

        Timeline.Timing.Duration = Segments.Sum(s => s.Duration);
        Timeline.Timing.TotalDuration = Timeline.Timing.Duration;
    }

    /// <summary>
    /// A hit on a segment interval returns the segment itself; otherwise the content comes from the
    /// incident's clip.
    /// </summary>
    public override Pelberia.Editor.Model.Content.Interfaces.IPlaybackContent? GetPlaybackContent(PositionInfo positionInfo)
    {
        if (positionInfo.Interval is MediaSegmentIntervallineViewModel vm)
        {
            return vm.Item;
        }
        return GetItem(positionInfo?.Incident);
    }

    protected override CustomerClipRowBaseViewModel? GetActivatedIncident()
    {
        var cvm = Timeline.ActivatedIncident as CustomerClipIncidentViewModel;
        if (cvm == null)
        {
            return null;
        }
        // Looks in AllClips by SyncId, so a clip hidden from Clips by filtering can still be
        // returned.
        return AllClips.FirstOrDefault(c => c.SyncId == cvm.Id);
    }

    /// <summary>
    /// The whole arrangement runs on ArrangeScheduler with row notifications suspended until the
    /// synchronous part ends. Intervals come first so segment positions exist. Unwrap makes the
    /// returned task finish only after the clock line has been added.
    /// </summary>
    protected override Task DoArrange(CancellationToken cancellation = default, bool rebuild = true)
    {
        return Timeline.LoadingWhileAsync(() =>
        {
            return Task.Factory.StartNew(() =>
            {
                using var _ = Timeline.Rows.SuspendNotifications();

                CreateIntervalsLine(Segments);
                CreateScoreline();
                var gameClockTask = CreateGameClockLine();
                // An empty set means no incident selection is restored after a full arrange.
                PopulateTimeline([]);
                CreateSkipBlocks();

                return gameClockTask;
            }, CancellationToken.None, TaskCreationOptions.PreferFairness, ArrangeScheduler).Unwrap();
        });
    }

    /// <summary>
    /// Adds hierarchy rows for the filtered clips, then hides and flags rows, restores the
    /// selection and starts the team colour update without awaiting it.
    /// </summary>
    protected override void PopulateTimeline(ImmutableHashSet<string> selectedIncidentIds)
    {
        var groupIncidents = HierarchyAssistant?.AddHierarchyRows(Clips, AppliedFilters).ToArray();

        HideAndFlagRowsWhenPopulatingTimeline();
        RestoreIncidentSelection(selectedIncidentIds);
        UpdateTeamRowColorsAsync();
    }

    /// <summary>
    /// Captures the filter version before queuing. If a newer filter is applied before the task
    /// runs, the refresh is skipped. The task stays in _inProgressWork until it completes.
    /// </summary>
    public override void RefreshTimeline()
    {
        var filterVersion = FilterVersion;

        var task = Timeline.LoadingWhileAsync(() =>
            Task.Factory.StartNew(() =>
            {
                if (IsSupersededByFilter(filterVersion))
                {
                    return;
                }

                using var _ = Timeline.Rows.SuspendNotifications();
                base.RefreshTimeline();
            }, CancellationToken.None, TaskCreationOptions.PreferFairness, ArrangeScheduler));

        _inProgressWork.Add(task);
        _ = task.ContinueWith(t => _inProgressWork.Remove(task));
    }

    /// <summary>
    /// With selectedOnly, exports clones of the selected segmented clips: full clones when
    /// fullMedia is set, custom-edit clones otherwise. Otherwise it exports every segment.
    /// </summary>
    public override IEnumerable<IExportContent> GetExportContent(bool selectedOnly = false, bool fullMedia = false)
    {
        if (selectedOnly)
        {
            return GetSelectedItems().OfType<SegmentedTimelineClipViewModel>().Select(clip => 
                fullMedia ? clip.Clone() : clip.CloneForCustomEdit()).OfType<IExportContent>();
        }
        return Segments;
    }

    /// <summary>
    /// Matches by SegmentOrder, so the order set in Init must line up with the clip's segment
    /// order.
    /// </summary>
    public override IntervallineViewModel? GetIntervalForPlaybackContent(IPlaybackContent? content)
    {
        var intervallines = Timeline.IntervalsLine.OfType<MediaSegmentIntervallineViewModel>();
        if (content is ISegmentVideoSource segmentSource)
        {           
            return intervallines.FirstOrDefault(mi => mi.Item.SegmentOrder == segmentSource.SegmentOrder);
        }
        else if (content is ITimelineClipViewModel clip)
        {
            return intervallines.FirstOrDefault(mi => mi.Item.SegmentOrder == clip.SegmentOrder);
        }

        return null;
    }

    /// <summary>
    /// Returns the first interval whose range contains the position, inclusive at both ends, so a
    /// boundary position belongs to the earlier interval. For an interval at 30 and a position of
    /// 42, the offset is 12.
    /// </summary>
    public override IntervallineViewModel? GetIntervalAtPosition(double position, out double positionInInterval)
    {
        positionInInterval = 0;
        var currentIntervalLine = Timeline.IntervalsLine.FirstOrDefault(i => i.Position <= position && position <= i.RawLength);

        if (currentIntervalLine != null)
        {
            positionInInterval = position - currentIntervalLine.Position;
        }

        return currentIntervalLine;
    }

    public override IntervallineViewModel? GetIntervalAtCurrentPosition()
    {
        return GetIntervalAtPosition(Timeline.Timing.Position, out var _);
    }

    /// <summary>
    /// Steps backward past disabled intervals. It stops when there is no earlier interval, when it
    /// comes back to the starting interval, or when it finds an enabled one.
    /// </summary>
    public override IPlaybackContent? GetPreviousPlaybackByInterval(IntervallineViewModel interval)
    {
        MediaSegmentIntervallineViewModel? inter = null;
        do
        {
            inter = GetPreviousInterval<MediaSegmentIntervallineViewModel>(inter ?? interval);
        }
        while (inter is not null && inter != interval && !inter.IsEnabled);

        return inter?.Item;
    }

    /// <summary>
    /// Mirror of the previous method, stepping forward with the same stop conditions.
    /// </summary>
    public override IPlaybackContent? GetNextPlaybackByInterval(IntervallineViewModel interval)
    {
        MediaSegmentIntervallineViewModel? inter = null;
        do
        {
            inter = GetNextInterval<MediaSegmentIntervallineViewModel>(inter ?? interval);
        }
        while (inter is not null && inter != interval && !inter.IsEnabled);

        return inter?.Item;
    }

    /// <summary>
    /// New clips are matched only against the segments already cached, so a clip from a file not
    /// yet in Segments gets no segment source. Rows are added before the base call, and the new
    /// incidents are then scrolled to and selected.
    /// </summary>
    public override void OnClipsAdded(List<CustomerClipRowBaseViewModel> newItems, bool selectClipsRowIncidents = true)
    {
        foreach (var clip in newItems.OfType<ITimelineClipViewModel>())
        {
            var segment = GetSegmentForItem(clip as CustomerClipRowBaseViewModel);
            if (segment is not null)
            {
                clip.SetSegmentSource(segment as ISegmentMediaSource, Segments.ToList().IndexOf(segment) + 1);
            }
        }

        var incidents = HierarchyAssistant.AddHierarchyRows(newItems, AppliedFilters).ToArray();
        base.OnClipsAdded(newItems, selectClipsRowIncidents);
        Timeline.ScrollToRows(incidents.Select(i => i.GroupRow).Distinct().ToList());
        if (incidents.Any())
        {        
            SetSelectedIncidents(incidents);
        }
    }

    public override IExtendedTimelineSelection? GetExtendedSelection()
    {
        return GetExtendedSelection<SynergySourceEditTimelineSelection>();
    }

    internal class SynergySourceEditTimelineSelection(Dictionary<EventTag, List<CustomerClipRowBaseViewModel>> clipsPerTag, IEnumerable<EventTag> rows, IEnumerable<TagHierarchy> allHierarchies)
        : SourceEditTimelineSelection(clipsPerTag, rows, allHierarchies)
    {

        /// <summary>
        /// Empty only when no tag entry remains that is a user tag or a sport tag not shared by
        /// every clip, and the misc, untagged and Pelberia clip lists are all present and empty. A
        /// null list makes this false.
        /// </summary>
        public override bool IsEmpty => !ClipsPerTag?.Where(tc => tc.Key.IsUserTag || !IsSportEventTagSelected(tc.Key, tc.Value)).Any() == true
                                        && MiscRowClips?.Any() == false
                                        && UntaggedRowClips?.Any() == false
                                        && PelberiaClips?.Any() == false;

        /// <summary>
        /// Sport event tags cannot be deleted unless they were selected for all clips 
        /// </summary>
        private bool IsSportEventTagSelected(EventTag tag, List<CustomerClipRowBaseViewModel> clips)
        {
            return clips.All(c => c.GetModel().Data.Tags!.Any(t => t is SportEventTag && string.CompareOrdinal(t.NodeId, tag.NodeId) == 0));
        }

        public override IEnumerable<EventTag> GetDeletableTags()
        {
            var tags = base.GetDeletableTags();
            // Sport event tags are never offered for deletion through this selection.
            return tags.Where(t => t is not SportEventTag).ToArray();
        }
    }
}
