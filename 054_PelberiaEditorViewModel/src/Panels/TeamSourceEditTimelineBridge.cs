/*
 * Decorates a team-source edit timeline with game-clock markers and a score line built from the
 * clips' sports data. DoArrange first runs the base arrangement and then adds clock and score
 * markers for all clips. OnClipsAdded adds hierarchy rows for the new clips. In a live game where
 * the new clips carry only sport-event tags, it adds score and clock markers; otherwise it scrolls
 * to and selects the new rows. The number of game periods comes from the data provider and is
 * cached in a field for later calls.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Data;
using Pelberia.Data.Commands;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.Queries;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.Infrastructure.Services.Media.Lookup;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Services.Sport;
using Pelberia.Editor.ViewModel.Extensions;
using LanvaLix.Editor;

namespace Pelberia.Editor.ViewModel.Panels;

public class TeamSourceEditTimelineBridge : TeamSourceEditTimelineBridgeBase, ITimelineBridgeWithPerspectives
{
    /// <summary>
    /// Holds the result of GetLiveGamePeriodsCount. It stays null until a lookup returns a value,
    /// so a null lookup result is tried again on the next call.
    /// </summary>
    private int? _liveGamePeriodsCount;

    public TeamSourceEditTimelineBridge(
        CustomerEditState editState,
        IHyperManagerService assetLocator,
        IMediaAssetInfoService mediaAssetInfoService,
        ITagHierarchyRepository tagHierarchyRepository,
        IDataProvider dataProvider,
        IDataAggregator dataAggregator,
        IdFactory idFactory,
        ITagsInfoProvider tagsInfoProvider)
        : base(editState, assetLocator, mediaAssetInfoService, tagHierarchyRepository, dataProvider, dataAggregator, idFactory, tagsInfoProvider)
    {
    }

    protected override async Task DoArrange(CancellationToken cancellation = default, bool rebuild = true)
    {
        await base.DoArrange(cancellation, rebuild);
        // Clock markers are awaited before score markers are added. Each call gets its own list
        // copy of Clips.
        await AddClockInfos(Clips.ToList());
        AddScoreInfos(Clips.ToList());
    }

    protected override void PopulateTimeline(ImmutableHashSet<string> selectedIncidentIds)
    {
        // The filter version is captured now so the queued work can skip itself if a newer filter
        // was applied before it runs.
        var filterVersion = FilterVersion;
        var task = Timeline.LoadingWhileAsync(() => Task.Factory.StartNew(() =>
        {
            if (IsSupersededByFilter(filterVersion)) return;

            // ToArray enumerates the returned rows, so any deferred row creation happens at this
            // point even though the result is discarded.
            _ = HierarchyAssistant?.AddHierarchyRows(Clips, AppliedFilters).ToArray();
            HideAndFlagRowsWhenPopulatingTimeline();
            RestoreIncidentSelection(selectedIncidentIds);
            UpdateTeamRowColorsAsync();
            LoadSegments();
            LoadBookmarks();
        }, CancellationToken.None, TaskCreationOptions.PreferFairness, ArrangeScheduler));
        // The task stays in _inProgressWork until it completes. ContinueWith without options also
        // removes it when the task faults or is cancelled.
        _inProgressWork.Add(task);
        task.ContinueWith(_ => _inProgressWork.Remove(task));
    }

    /// <summary>
    /// Returns null without caching when no clip's game has a league, so a later call that includes
    /// league data can still do the lookup.
    /// </summary>
    private async Task<int?> GetLiveGamePeriodsCount(IEnumerable<CustomerClipRowBaseViewModel> clips)
    {
        if (_liveGamePeriodsCount.HasValue)
        {
            return _liveGamePeriodsCount;
        }
        var hasLeague = clips.Any(c => c.GetModel()?.Data?.CustomerClip?.Game?.League != null);
        if (!hasLeague) return null;
        var periodCount = await GetGamePeriodsCount(clips.Select(c => c.GetModel()), DataProvider).ConfigureAwait(false);
        _liveGamePeriodsCount = periodCount;
        return _liveGamePeriodsCount;
    }

    /// <summary>
    /// Because this is async void, callers cannot await the clock markers added after the await.
    /// </summary>
    public override async void OnClipsAdded(List<CustomerClipRowBaseViewModel> clips, bool selectClipsRowIncidents = true)
    {
        // Rows are added before the base call so they can be used for scrolling and selection
        // below. If HierarchyAssistant is null, an empty array is used.
        var addedRows = HierarchyAssistant?.AddHierarchyRows(clips, AppliedFilters).ToArray() ?? [];

        base.OnClipsAdded(clips, selectClipsRowIncidents);

        if (Edit.GetIsLiveGame())
        {
            // In a live game where no added clip has non-sport-event tags, the clips only feed the
            // score and clock lines, and the method returns without scrolling or selecting.
            if (clips.All(c => c.GetNonSportEventTags().Count() == 0))
            {
                AddScoreInfos(clips);
                await AddClockInfos(clips);
                return;
            }
        }

        Timeline.ScrollToRows(addedRows.Select(i => i.GroupRow).Distinct().ToList());
        if (addedRows.Any())
        {
            SetSelectedIncidents(addedRows);
        }
    }

    private async Task AddClockInfos(List<CustomerClipRowBaseViewModel> newClipsAdded)
    {
        var comparer = new SynergySourceEditTimelineBridge.ClockInfoComparer();
        // Existing and new clips are checked together. If no clip has a league, no period count is
        // set and no clock markers are added.
        var periodCount = await GetLiveGamePeriodsCount(Clips.Concat(newClipsAdded));
        if (!periodCount.HasValue)
        {
            return;
        }
        Timeline.PeriodsCount = periodCount;

        // Only clips with a period, a clock and a start time qualify. Position comes from the
        // clip's interval at its playback end time, with 0 as fallback. Zero positions and
        // period-final clocks are dropped, and duplicates are removed by ClockInfoComparer.
        foreach (var clockInfo in newClipsAdded.Where(c =>
                {
                    return c.SportsData is IGameClockSportsContent content &&
                        content.Period.HasValue &&
                        content.Clock.HasValue &&
                        c.StartTime.HasValue;
                }) //? Can also be incorrectly set for some rows 
                .Select(c => new SynergySourceEditTimelineBridge.ClockInfo((IGameClockSportsContent)c.SportsData, GetIntervalForClip(c)?.GetTimelinePosition(c.GetPlaybackEndTime()) ?? 0))  //? cannot just take StartTime because it is only set properly after Clips are synced to timeline
                .Where(ci => ci.Position > 0 && !ci.IsFinalForPeriod)
                .Distinct(comparer)
                .ToList())
        {
            if (!Timeline.GameClockLine.Any(c => c.GameClock == clockInfo.TimeRounded && c.Period == clockInfo.Period))    // don't show times again between incidents
            {
                // The label is the rounded clock as negative minutes and two-digit seconds; for
                // example, minute 5 and second 7 give "-5:07".
                Timeline.GameClockLine.Add(new ClockViewModel(clockInfo.Position, clockInfo.TimeRounded, clockInfo.Period, GetHeaderString(periodCount.Value, clockInfo.Period), $"-{clockInfo.TimeRounded.Minute}:{clockInfo.TimeRounded.Second:D2}"));
            }
        }
    }

    private void AddScoreInfos(List<CustomerClipRowBaseViewModel> newClipsAdded)
    {
        // Each score set of a qualifying clip becomes a ScoreInfo at the clip's end position.
        // Entries at position 0, or with home not above 0 and away equal to 0 (such as 0-0), are
        // dropped.
        List<SynergySourceEditTimelineBridge.ScoreInfo> unmergedScores = newClipsAdded.Where(c =>
                        {
                            if (c.SportsData is not IGameScoreSportsContent content)
                            {
                                return false;
                            }
                            return content.ScoreSets != null;
                        }) //? Can also be incorrectly set for some rows 
                        .SelectMany(c => ((IGameScoreSportsContent)c.SportsData).ScoreSets.Select(ss => new SynergySourceEditTimelineBridge.ScoreInfo(
                            ss.Item1,
                            ss.Item2,
                            (ulong)(GetIntervalForClip(c)?.GetTimelinePosition(c.GetPlaybackEndTime()) ?? 0))))  //? cannot just take StartTime because it is only set properly after Clips are synced to timeline
                        .Where(p => p.Position > 0 && (p.HomeScore > 0 || p.AwayScore != 0)).ToList();
        List<ScoreViewModel> scoreViewModelsToAdd = new();
        foreach (var score in unmergedScores)
        {
            // A score pair already on the line, or already queued in this call, is skipped, so
            // each distinct score appears once at its first position. For example, two clips
            // reporting 1-0 give one marker.
            if (!Timeline.ScoreLine.Concat(scoreViewModelsToAdd).Any(c => c.HomeScore == score.HomeScore && c.AwayScore == score.AwayScore))
            {
                var scoreLine = new ScoreViewModel(score.Position, score.HomeScore, score.AwayScore);
                scoreViewModelsToAdd.Add(scoreLine);
            }
        }

        // ScoreLine is replaced with a new read-only list of the old plus new markers, instead of
        // being changed in place.
        Timeline.ScoreLine = Timeline.ScoreLine.Concat(scoreViewModelsToAdd).ToList().AsReadOnly();
    }
}
