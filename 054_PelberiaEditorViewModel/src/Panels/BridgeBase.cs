/*
 * Connects a timeline view model to a set of clip row view models. Init stores the clips and the
 * timeline and loads the tag hierarchies, and derived bridges then arrange, select and navigate
 * items through abstract hooks. Arrange wraps the derived DoArrange task and keeps it in
 * InProgressWork until it finishes. GetToolTipData is handed to each incident as a delegate; it
 * reads the clip's tags, sports metadata and the loaded hierarchies to fill coloured tag lists.
 * Row and interval navigation wrap around at the ends, and many timeline operations default to
 * null, doing nothing, or NotSupportedException.
 */
using static Pelberia.Editor.Model.Constants;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Schedulers;
using ReactiveUI;
using SkiaSharp;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Client.Controls.Timeline.Styles;
using Pelberia.Client.Controls.Timeline.ViewModels;
using Pelberia.Client.Skia;
using Pelberia.Client.Skia.Utilities;
using Pelberia.Controls;
using Pelberia.Data;
using Pelberia.Data.Utils;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.ViewModel.Events;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Model;
using LanvaLix.Editor;
using LanvaLix.Tagging;
using TagHierarchy = Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy.TagHierarchy;
using Pelberia.Client.Skia.Layout;

namespace Pelberia.Editor.ViewModel.Panels
{
    public abstract partial class BridgeBase<TTimeline, TTimelineItem> : ITimelineContentBridge<TTimelineItem>, IDisposable
        where TTimeline : BaseTimelineViewModel
    {
        /// <summary>
        /// Tasks queued on this scheduler run one at a time, because it allows a concurrency level
        /// of one.
        /// </summary>
        public TaskScheduler ArrangeScheduler { get; } = new LimitedConcurrencyLevelTaskScheduler(1);
        /// <summary>
        /// Released only by Dispose(true); derived bridges add their subscriptions here so the
        /// subscriptions end with the bridge.
        /// </summary>
        protected CompositeDisposable Disposables { get; } = new CompositeDisposable();

        /// <summary>
        /// Set by Init and replaced by Clear. It may be a ListProxy, in which case the proxy's own
        /// items and its OriginalItems can differ.
        /// </summary>
        protected IEnumerable<CustomerClipRowBaseViewModel> Clips { get; private set; }
        /// <summary>
        /// For a ListProxy this yields its OriginalItems narrowed to clip rows rather than the
        /// proxy's items; for any other collection it is Clips itself, and it is null before Init.
        /// </summary>
        public IEnumerable<CustomerClipRowBaseViewModel> AllClips => Clips is ListProxy lp ? lp.OriginalItems.OfType<CustomerClipRowBaseViewModel>() : Clips;

        protected TTimeline Timeline { get; private set; }

        protected ITagHierarchyRepository TagHierarchyRepository { get; private set; }

        protected ITagsInfoProvider TagsInfoProvider { get; private set; }

        public abstract bool ShowGameDataInTooltip { get; }

        /// <summary>
        /// Holds tasks started by Arrange. The removal runs in a task continuation, which may run
        /// on another thread, so the list must handle concurrent access.
        /// </summary>
        protected ConcurrentList<Task> _inProgressWork = [];
        public IEnumerable<Task> InProgressWork => _inProgressWork;

        protected BridgeBase(ITagHierarchyRepository tagHierarchyRepository, ITagsInfoProvider tagsInfoProvider)
        {
            TagHierarchyRepository = tagHierarchyRepository;
            TagsInfoProvider = tagsInfoProvider;
        }
        /// <summary>
        /// The finalizer passes disposing false, which releases nothing; Disposables are released
        /// only by an explicit Dispose call.
        /// </summary>
        ~BridgeBase()
        {
            Dispose(disposing: false);
        }

        public virtual bool CanAcceptDrop(ClipsSelectionData<CustomerClipRowBaseViewModel> draggedData, DropData dropoverData)
        {
            return true;
        }

        public string EditId
        {
            // Read from the first clip of the full set; null before Init, after Clear, or when
            // that first clip has no id.
            get { return AllClips?.FirstOrDefault()?.EditId; }
        }

        public IEnumerable<TagHierarchy> TagHierarchy { get; private set; }

        /// <summary>
        /// Must run before members that read Clips, Timeline or TagHierarchy. A timeline that is
        /// not a TTimeline makes the as cast yield null, so it throws ArgumentNullException just as
        /// a null argument does. The hierarchies are read once here and kept.
        /// </summary>
        public virtual async Task Init<T>(IEnumerable<CustomerClipRowBaseViewModel> clips, T timeline) where T : BaseTimelineViewModel
        {
            Clips = clips ?? throw new ArgumentNullException(nameof(clips));
            this.Timeline = timeline as TTimeline ?? throw new ArgumentNullException(nameof(timeline));
            TagHierarchy = TagHierarchyRepository.Get();
        }

        /// <summary>
        /// DoArrange runs first so its task exists before it is tracked. The continuation removes
        /// the task whether it succeeds, faults or is cancelled. Callers get the DoArrange task
        /// itself, not the continuation, so they see its faults and cancellation directly.
        /// </summary>
        public Task Arrange(CancellationToken cancellation = default, bool rebuild = true)
        {
            Task arrangingTask = DoArrange(cancellation, rebuild);
            _inProgressWork.Add(arrangingTask);
            arrangingTask.ContinueWith(t => _inProgressWork.Remove(t));

            return arrangingTask;
        }

        protected abstract Task DoArrange(CancellationToken cancellation = default, bool rebuild = true);

        /// <summary>
        /// Only Clips is reset, so AllClips becomes empty and EditId null; Timeline and
        /// TagHierarchy keep their values.
        /// </summary>
        public virtual void Clear()
        {
            Clips = Enumerable.Empty<CustomerClipRowBaseViewModel>();
        }

        public virtual IEnumerable<IExportContent> GetExportContent(bool selectedOnly = false, bool fullMedia = false)
        {
            // The selection comes from the derived GetSelectedItems, and only items that implement
            // IExportContent are kept.
            if (selectedOnly)
                return GetSelectedItems().OfType<IExportContent>();

            // Without selectedOnly the whole set is exported, unwrapping a ListProxy in the same
            // way as AllClips.
            return Clips as ListProxy is { } lp ? lp.OriginalItems.OfType<IExportContent>() : Clips.OfType<IExportContent>();
        }

        public virtual void OnEventTagsChanged(EventTagOperation tags)
        {
        }

        public virtual Task OnEditChanged(CustomerEditState model)
        {
            return Task.CompletedTask;
        }

        public virtual void OnClipChanged(
            CustomerClipRowBaseViewModel updatedItem,
            bool textOverlayChanged = false)
        {
        }

        public virtual void OnClipsAdded(List<CustomerClipRowBaseViewModel> newItems, bool selectClipsRowIncidents = true)
        {
        }

        public virtual void OnClipCuttingEnded(CustomerClipRowBaseViewModel item)
        {
        }

        public virtual void OnClipsDeleted(List<CustomerClipRowBaseViewModel> deletedItems)
        {
        }

        public virtual void OnClipReordered(IDictionary<string, uint> order)
        {
        }

        public virtual void OnSortingChanged()
        {
        }

        public abstract IEnumerable<CustomerClipState> GetDataItems(SortMode sortBy = SortMode.None);

        public abstract TTimelineItem GetItem(TimelineItemViewModel incident);
        public abstract IncidentViewModel GetIncidentForItem(CustomerClipRowBaseViewModel clip);

        public virtual TTimelineItem GetActivatedItem()
        {
            return GetActivatedIncident();
        }

        protected abstract TTimelineItem GetActivatedIncident();

        public virtual void SetSelectedItems(IEnumerable<CustomerClipRowBaseViewModel> clips)
        {
            // Deselect all other elements
            Timeline.SelectedRows.ToList().ForEach(r => r.IsSelected = false);
            // Both selections are copied with ToList before clearing, so each loop runs over a
            // fixed snapshot while IsSelected changes.
            Timeline.SelectedIncidents.ToList().ForEach(i => i.IsSelected = false);

            // Select newly selected element
            foreach (var clip in clips)
            {
                // By default this is the clip's incident; a clip with no element on the timeline
                // is skipped.
                TimelineItemViewModel elementToSelect = GetCorrespondingTimelineElement(clip);
                if (elementToSelect == null)
                {
                    continue;
                }

                switch (elementToSelect)
                {
                    // Row elements are selected through SelectRowOnly(true); any other element
                    // just gets IsSelected set.
                    case IRowTimelineElement e:
                        e.SelectRowOnly(true);
                        break;
                    default:
                        elementToSelect.IsSelected = true;
                        break;
                }
            }
        }

        public void SetSelectedIncidents(IEnumerable<CustomerClipIncidentViewModel> incidents)
        {
            // Unlike SetSelectedItems, selected rows are left alone; only the incident selection
            // is replaced.
            Timeline.SelectedIncidents.ToList().ForEach(i => i.IsSelected = false);
            incidents.ToList().ForEach(i => i.IsSelected = true);
        }

        public abstract IEnumerable<CustomerClipRowBaseViewModel> GetSelectedItems();

        /// <summary>
        /// Overridable so that a bridge can map a clip to a row element instead of its incident.
        /// </summary>
        protected virtual TimelineItemViewModel GetCorrespondingTimelineElement(CustomerClipRowBaseViewModel clip)
        {
            return GetIncidentForItem(clip);
        }

        /// <summary>
        /// Previous, next and activated lookups each forward to a protected abstract hook that the
        /// derived bridge implements.
        /// </summary>
        public virtual TTimelineItem GetAtPrevItem(TTimelineItem clip)
        {
            return GetAtPrevIncident(clip);
        }

        protected abstract TTimelineItem GetAtPrevIncident(TTimelineItem clip);

        public virtual TTimelineItem GetAtNextItem(TTimelineItem clip)
        {
            return GetAtNextIncident(clip);
        }

        protected abstract TTimelineItem GetAtNextIncident(TTimelineItem clip);

        public virtual IPlaybackContent GetPlaybackContent(PositionInfo positionInfo)
        {
            return null;
        }

        public virtual IntervallineViewModel GetIntervalForPlaybackContent(IPlaybackContent clip)
        {
            return null;
        }

        public virtual void ActivateIncident(IncidentViewModel incident)
        {
            // A null incident leaves the current activation unchanged.
            if (incident == null)
            {
                return;
            }
            Timeline.ActivatedIncident = incident;
        }

        public virtual ITimelineSelection GetSelection()
        {
            return null;
        }

        public virtual IntervallineViewModel GetIntervalAtPosition(double position, out double positionInInterval)
        {
            // The base bridge has no intervals, so the offset is zero and no interval is found.
            positionInInterval = 0;
            return null;
        }

        public virtual IntervallineViewModel GetIntervalAtCurrentPosition()
        {
            return null;
        }

        public virtual IPlaybackContent GetPreviousPlaybackByInterval(IntervallineViewModel interval)
        {
            return null;
        }

        public virtual IPlaybackContent GetNextPlaybackByInterval(IntervallineViewModel interval)
        {
            return null;
        }

        internal virtual CustomerClipIncidentViewModel CreateIncidentViewModel(CustomerClipRowBaseViewModel clip, RowViewModel groupRow, EventTag sourceTag)
        {
            // The incident gets GetToolTipData as a delegate rather than finished tooltip data, so
            // its tooltip is built from the bridge's hierarchies and clips at the time the
            // delegate is called.
            return new CustomerClipIncidentViewModel(clip, groupRow, GetToolTipData);
        }

        #region Tooltip

        /// <summary>
        /// Fills the tooltip of a clip: its title, comments and colour, the player and team tags,
        /// the player tied to the clip's result, the user, instance and play-type tags, and the
        /// game the clip was taken from.
        /// </summary>
        private static void PopulateTooltipData(CustomerClipState data, BridgeBase<TTimeline, TTimelineItem> timelineBridgeBase,
            CustomerClipTooltipData tooltipData, bool showGameData)
        {
            var clip = data.Data.CustomerClip;
            tooltipData.IncidentTitle = clip.Title;
            tooltipData.Comments = clip.Comments;
            tooltipData.IncidentColor = clip.Color;
            tooltipData.SimpleTextOverlay = clip.SimpleTextOverlay;
            tooltipData.ShowGameData = showGameData;
            tooltipData.GameData = GetGameData(data);
            // Instance tags are filled before the Tags null check, so clips without tags still get
            // them; they always use the default tooltip colours.
            tooltipData.UserInstanceTags = GetUserInstanceTags(data, timelineBridgeBase, GetDefaultTooltipColors);

            if (data.Data.Tags == null)
            {
                // With no tags, the player, team, resulting-player and tag lists keep the values
                // of a new CustomerClipTooltipData.
                return;
            }

            // A missing hierarchy is treated as empty, so every colour and visibility lookup falls
            // back to its default.
            var hierarchies = timelineBridgeBase.TagHierarchy ?? Enumerable.Empty<TagHierarchy>();
            var tags = data.Data.Tags;
            var playerTags = hierarchies.GetPlayerTags(tags).ToArray();
            var teamTags = hierarchies.GetTeamTags(tags).ToArray();
            var playTypes = hierarchies.GetPlayTypeTags(tags).ToArray();
            (SKColor backgroundColor, SKColor textColor) GetColors(EventTag tag) =>
                GetColorsForEventTag(tag, timelineBridgeBase, TimelineStyles.DefaultTooltipTagBackground);

            // These lists keep only tags that are not SportEventTag; sport tags are used for
            // ResultingPlayers and PlayerAndTeamTags instead.
            tooltipData.Players = GetOtherPlayers(playerTags);
            tooltipData.Teams = GetOtherTeams(teamTags);
            tooltipData.ResultingPlayers = GetResultingPlayers(data, playerTags, teamTags);
            // The outcome tags of the result are shown with the resulting player, not again here.
            tooltipData.PlayerAndTeamTags = GetPlayerAndTeams(data, GetAllowedToMatchPlayerSportEventTags(tags),
                GetTagsMatchingResult(data), timelineBridgeBase, GetColors);
            // User tags are the clip's tags minus player, team and play-type tags; GetUserTags
            // then also drops every SportEventTag.
            tooltipData.UserTags = GetUserTags(data, tags, playerTags.Concat(teamTags).Concat(playTypes), GetColors);
            tooltipData.PlayTypeTags = GetPlayTypeTags(playTypes, tags, GetColors);
        }

        /// <summary>The game of the clip with its teams; null for a clip taken from no game.</summary>
        private static GameData GetGameData(CustomerClipState data)
        {
            var game = data.Data.CustomerClip.Game;
            // A clip with no game gets null, which later makes TryGetTeamAbbr return the tag text
            // unchanged.
            if (game == null)
            {
                return null;
            }

            return new GameData
            {
                Date = game.Date,
                HomeTeam = game.HomeTeam == null ? null : new GameTeamData { FullName = game.HomeTeam.FullName, Abbr = game.HomeTeam.Abbr },
                AwayTeam = game.AwayTeam == null ? null : new GameTeamData { FullName = game.AwayTeam.FullName, Abbr = game.AwayTeam.Abbr },
            };
        }

        /// <summary>The colour the tag's definition sets in its hierarchy; null when it sets none.</summary>
        private static SKColor? TryGetColorForTag(IEnumerable<TagHierarchy> hierarchies, EventTag tag)
        {
            // A colour that is missing or cannot be parsed gives null, so callers fall back to
            // their default background.
            var color = hierarchies?.GetTagDescriptor(tag).Definition?.Color;
            return SKColor.TryParse(color, out var parsed) ? parsed : null;
        }

        /// <summary>Whether the tag's definition shows in the timeline; null for a tag no hierarchy defines.</summary>
        private static bool? TryGetVisibleInTimeline(IEnumerable<TagHierarchy> hierarchies, EventTag tag)
        {
            // Null when there is no hierarchy or no definition; GetPlayerAndTeams treats null as
            // visible.
            return hierarchies?.GetTagDescriptor(tag).Definition?.VisibleInTimeline;
        }

        /// <summary>The titles of the bridge's clips taken from the given capture events.</summary>
        private IEnumerable<string> GetInstanceTags(IEnumerable<string> instanceEventIds)
        {
            // The ids go into a hash set for lookups. Clips whose event has no id are skipped,
            // empty titles are dropped and repeated titles are collapsed. It reads AllClips, so
            // clips outside a ListProxy's current items count too.
            var ids = instanceEventIds.ToHashSet();
            return (AllClips ?? Enumerable.Empty<CustomerClipRowBaseViewModel>())
                .Select(c => c.GetModel().Data)
                .Where(c => c.CustomerEvent?.Id != null && ids.Contains(c.CustomerEvent.Id))
                .Select(c => c.CustomerClip.Title)
                .Where(title => !string.IsNullOrEmpty(title))
                .Distinct();
        }

        internal virtual CustomerClipTooltipData GetToolTipData(CustomerClipState data)
        {
            CustomerClipTooltipData clipTooltipData = new();

            // ShowGameDataInTooltip is read from the derived bridge on each call.
            PopulateTooltipData(data, this, clipTooltipData, ShowGameDataInTooltip);

            return clipTooltipData;
        }

        private static IEnumerable<EventTag> GetTagsMatchingResult(CustomerClipState data)
        {
            // Without a result in the sports metadata nothing is excluded. Tags is not
            // null-checked here because the only caller returns early when Tags is null.
            var result = data.GetSportsData(ClipMetaDataKeys.Common.Result)?.ToString();
            if (result == null)
            {
                return Enumerable.Empty<EventTag>();
            }

            // A result text that is not listed maps to an empty array, so no tag matches.
            string[] referencedEventTags = TranslateResultToEventTagIds(result);
            return data.Data.Tags.Where(t => referencedEventTags.Contains(t.NodeId));
        }

        /// <summary>
        /// Compares the full result text exactly, so any difference in spelling or case falls to
        /// the empty default. "Free Throw" is the one result that maps to two tag node ids.
        /// </summary>
        private static string[] TranslateResultToEventTagIds(string result)
        {
            return result switch
            {
                "Make 2 Pts" => ["5e456a24cdfb44a81c4b2c3f"],
                "Miss 2 Pts" => ["5e456a24cdfb44a81c4b2c3e"],
                "Make 3 Pts" => ["5e456a24cdfb44a81c4b2c42"],
                "Miss 3 Pts" => ["5e456a24cdfb44a81c4b2c41"],
                "Free Throw" => ["5e456a24cdfb44a81c4b2c45", "5e456a24cdfb44a81c4b2c44"],
                "Foul" => ["5e456a24cdfb44a81c4b2c50"],
                "Turnover" => ["5e456a24cdfb44a81c4b2c46"],

                _ => []
            };
        }

        private static IEnumerable<EventTag> GetAllowedToMatchPlayerSportEventTags(IEnumerable<EventTag> tags)
        {
            // Only SportEventTag instances whose NodeId is in the list qualify. Every id that
            // TranslateResultToEventTagIds returns is also in this list, so the exclusion applied
            // in PopulateTooltipData removes a subset of these tags.
            return tags.Where(t => t is SportEventTag && AllowedToMatchPlayerSportEventTagIds().Contains(t.NodeId));
        }

        private static string[] AllowedToMatchPlayerSportEventTagIds()
        {
            return [
                "5e456a24cdfb44a81c4b2c3f",
                "5e456a24cdfb44a81c4b2c3e",
                "5e456a24cdfb44a81c4b2c42",
                "5e456a24cdfb44a81c4b2c41",
                "5e456a24cdfb44a81c4b2c45",
                "5e456a24cdfb44a81c4b2c44",
                "5e456a24cdfb44a81c4b2c47",
                "5e456a24cdfb44a81c4b2c48",
                "5e456a24cdfb44a81c4b2c50",
                "5e456a24cdfb44a81c4b2c49",
                "5e456a24cdfb44a81c4b2c46",
                "5e456a24cdfb44a81c4b2c4c",
                "5e456a24cdfb44a81c4b2c4b",
            ];
        }

        private static (SKColor backgroundColor, SKColor textColor) GetColorsForEventTag(EventTag tag, BridgeBase<TTimeline, TTimelineItem> timelineBridgeBase, SKColor defaultBackgroundColor)
        {
            // A tag with no usable colour in its hierarchy gets the supplied default background.
            // The text colour is whichever of white or black ChooseBestContrastColor picks against
            // that background.
            SKColor backgroundColor = TryGetColorForTag(timelineBridgeBase.TagHierarchy, tag) ?? defaultBackgroundColor;
            SKColor textColor = backgroundColor.ChooseBestContrastColor(SKColors.White, SKColors.Black);
            return (backgroundColor, textColor);
        }

        private static string[] GetOtherPlayers(EventTag[] playerTags)
        {
            // Except is a set operation, so it also removes repeated tags, and Distinct then
            // merges equal texts. For example, two plain tags with text "A" plus one sport tag
            // give ["A"].
            return playerTags
                .Except(playerTags.OfType<SportEventTag>())
                .Select(x => x.Text)
                .Distinct()
                .ToArray();
        }

        private static string[] GetOtherTeams(EventTag[] teamTags)
        {
            return teamTags
                .Except(teamTags.OfType<SportEventTag>())
                .Select(x => x.Text)
                .Distinct()
                .ToArray();
        }

        private static ResultingPlayerAndTeamTooltipTagData[] GetResultingPlayers(CustomerClipState data, EventTag[] playerTags, EventTag[] teamTags)
        {
            // Sport tags that are neither player nor team tags, that is, the clip's event tags.
            var sportEventTags = data.Data.Tags.OfType<SportEventTag>().Except(teamTags).Except(playerTags).ToArray();
            var primaryTeams = teamTags.OfType<SportEventTag>().Where(t => t.IsPrimary).ToList();
            var primaryPlayers = playerTags.OfType<SportEventTag>().Where(t => t.IsPrimary).ToList();

            SportEventTag primaryEventTag = sportEventTags.OfType<SportEventTag>().FirstOrDefault();
            // The event tag is taken to point at its own player when it is the only one, is not
            // primary, and its PlayerTagText differs from every primary player's text. With no
            // primary players, All is true. Example: one non-primary event tag for "P1" and
            // primary player "P2" gives true.
            bool eventTagIsReferencingPlayer =
                sportEventTags.OfType<SportEventTag>().Count() == 1 &&
                primaryEventTag?.IsPrimary == false &&
                primaryPlayers.All(pt => pt.Text != primaryEventTag.PlayerTagText);
            // When true, players and teams are the tags whose text equals the event tag's
            // PlayerTagText or TeamTagText; otherwise GetPlayers and GetTeams choose them.
            var primaryPlayerFromTag = eventTagIsReferencingPlayer ? playerTags.Where(k => k.Text == primaryEventTag.PlayerTagText).Select(k => k.Text).ToArray() : GetPlayers(data, primaryPlayers, playerTags);
            var primaryTeamFromTag = !eventTagIsReferencingPlayer ?
                GetTeams(data, primaryTeams, teamTags) : teamTags.Where(k => k.Text == primaryEventTag.TeamTagText).Select(k => k.Text).ToArray();

            var resultingPlayer = primaryPlayerFromTag.FirstOrDefault();
            var resultingTeam = primaryTeamFromTag.FirstOrDefault();
            var result = data.GetSportsData(ClipMetaDataKeys.Common.Result)?.ToString();

            // No entry is made without a result, or when neither a player nor a team was found.
            if ((resultingPlayer == null && resultingTeam == null) || result == null)
            {
                return [];
            }

            // A missing player shows as "TEAM". The team is shown as its game abbreviation in
            // parentheses, or as empty text when there is none.
            return
            [
                new ResultingPlayerAndTeamTooltipTagData(resultingPlayer ?? "TEAM",
                        FormatTeamAbbr(TryGetTeamAbbr(GetGameData(data), resultingTeam)), result)
            ];
        }

        private static string[] GetPlayers(CustomerClipState data, List<SportEventTag> primaryPlayers, EventTag[] playerTags)
        {
            // Fallback order: first primary player's text, then playerTags.SelectSingleOrDefault,
            // then the PlayerName sports data.
            var player = primaryPlayers.SelectFirstOrDefault(x => x.Text)
                         ?? playerTags.SelectSingleOrDefault(x => x.Text)
                         ?? data.GetSportsData(ClipMetaDataKeys.Common.PlayerName)?.ToString();
            // Only when all three give null does the result become every distinct player tag text.
            return player != null
                ? new[] { player }
                : playerTags
                    .Select(x => x.Text)
                    .Distinct()
                    .ToArray();
        }

        private static string[] GetTeams(CustomerClipState data, List<SportEventTag> primaryTeams, EventTag[] teamTags)
        {
            // The same fallback as GetPlayers, ending with the Team sports data.
            var team = primaryTeams.SelectFirstOrDefault(x => x.Text)
                       ?? teamTags.SelectSingleOrDefault(x => x.Text)
                       ?? data.GetSportsData(ClipMetaDataKeys.Common.Team)?.ToString();
            return team != null
                ? new[] { team }
                : teamTags
                    .Select(x => x.Text)
                    .Distinct()
                    .ToArray();
        }

        private static PlayerAndTeamTooltipTagData[] GetPlayerAndTeams(CustomerClipState data, IEnumerable<EventTag> includingTags,
            IEnumerable<EventTag> excludingTags, BridgeBase<TTimeline, TTimelineItem> timelineBridgeBase, Func<EventTag, (SKColor backgroundColor, SKColor textColor)> getColors)
        {
            // A tag must be in includingTags, be absent from excludingTags, be a SportEventTag, be
            // visible (unknown counts as visible) and have non-null Text, PlayerTagText and
            // TeamTagText.
            return data.Data.Tags.Where(tag =>
                    includingTags.Contains(tag) && !excludingTags.Contains(tag))
                .OfType<SportEventTag>()
                .Where(tag => TryGetVisibleInTimeline(timelineBridgeBase.TagHierarchy, tag) ?? true)
                .Where(x => x.Text != null && x.PlayerTagText != null && x.TeamTagText != null)
                .ToArray()
                .Select(tag => (tag, colors: getColors(tag)))
                .Select(t =>
                {
                    var (backgroundColor, textColor) = t.colors;
                    // GetGameData runs for each tag, so each entry uses the clip's current game.
                    return new PlayerAndTeamTooltipTagData(t.tag.PlayerTagText,
                        FormatTeamAbbr(TryGetTeamAbbr(GetGameData(data), t.tag.TeamTagText)), t.tag.Text, backgroundColor, textColor);
                })
                .ToArray();
        }

        private static TooltipTagData[] GetUserTags(CustomerClipState data, IEnumerable<EventTag> includingTags,
            IEnumerable<EventTag> excludingTags, Func<EventTag, (SKColor backgroundColor, SKColor textColor)> getColors)
        {
            // Same include and exclude filter as GetPlayerAndTeams, but only tags that are not
            // SportEventTag are kept.
            return data.Data.Tags.Where(tag =>
                    includingTags.Contains(tag) && !excludingTags.Contains(tag))
                .Where(t => t is not SportEventTag)
                .Select(tag => (tag, colors: getColors(tag)))
                .Select(tagAndColors =>
                {
                    var (backgroundColor, textForColor) = tagAndColors.colors;

                    return new TooltipTagData(tagAndColors.tag.Text, backgroundColor, textForColor);
                })
                .ToArray();
        }

        private static TooltipTagData[] GetUserInstanceTags(
            CustomerClipState data,
            BridgeBase<TTimeline, TTimelineItem> timelineBridgeBase,
            Func<string, (SKColor backgroundColor, SKColor textColor)> getColors)
        {
            List<string> instanceEventsIds = data.Data.CustomerEvent?.InstanceEventIds;
            // A null event, or an event with no instance ids, gives an empty array.
            if (instanceEventsIds == null || !instanceEventsIds.Any())
            {
                return Array.Empty<TooltipTagData>();
            }

            // Colours come from the text alone; PopulateTooltipData passes GetDefaultTooltipColors
            // here.
            return timelineBridgeBase.GetInstanceTags(instanceEventsIds)
                .Select(text => (text, colors: getColors(text)))
                .Select(tagAndColors =>
                {
                    var (backgroundColor, textForColor) = tagAndColors.colors;

                    return new TooltipTagData(tagAndColors.text, backgroundColor, textForColor);
                })
                .ToArray();
        }

        private static TooltipTagData[] GetPlayTypeTags(EventTag[] playTypes, IEnumerable<EventTag> includingTags,
            Func<EventTag, (SKColor backgroundColor, SKColor textColor)> getColors)
        {
            // DistinctBy keeps the first tag for each text, so that tag's colour is used.
            return playTypes
                .Where(tag => includingTags.Contains(tag))
                .DistinctBy(x => x.Text)
                .Select(tag => (tag, colors: getColors(tag)))
                .Select(tagAndColors =>
                {
                    var (backgroundColor, textForColor) = tagAndColors.colors;

                    return new TooltipTagData(tagAndColors.tag.Text, backgroundColor, textForColor);
                })
                .ToArray();
        }

        private static string TryGetTeamAbbr(GameData gameData, string teamTagText)
        {
            // Without game data the tag text is returned unchanged.
            if (gameData == null)
            {
                return teamTagText;
            }

            // The text is compared with the full names, home team first. Example: home "Home Club"
            // with Abbr "HC" turns "Home Club" into "HC", which FormatTeamAbbr shows as "(HC)". A
            // matching team with a null Abbr gives null, shown as empty text.
            if (gameData.HomeTeam?.FullName == teamTagText)
                return gameData.HomeTeam?.Abbr;

            if (gameData.AwayTeam?.FullName == teamTagText)
                return gameData.AwayTeam?.Abbr;

            return teamTagText;
        }

        private static string FormatTeamAbbr(string teamAbbr)
        {
            // Null or empty gives empty text, so no bare "()" is shown.
            return string.IsNullOrEmpty(teamAbbr) ? string.Empty : $"({teamAbbr})";
        }

        internal static (SKColor backgroundColor, SKColor textColor) GetDefaultTooltipColors(string text)
        {
            // The text is ignored; every instance tag gets the same colours.
            return (TimelineStyles.DefaultTooltipTagBackground, SKColors.White);
        }

        #endregion

        protected virtual TTimelineItem GetAtPrevItemInRow(CustomerClipRowBaseViewModel clip, RowViewModel row)
        {
            // The incidents are copied and sorted by Index, and the clip is found by matching its
            // SyncId to an incident Id. A clip not in the row gives default.
            var incidents = row.Incidents.ToArraySynced().OrderBy(i => i.Index).ToArray();
            int clipIndex = incidents.IndexOf(x => x.Id == clip.SyncId);
            if (clipIndex < 0)
            {
                return default;
            }

            // The first incident wraps to the last. Example: with three incidents and the clip at
            // 0, the result is the incident at index 2. A row with one incident returns that same
            // incident.
            if (clipIndex == 0)
            {
                return GetItem(incidents.LastOrDefault());
            }

            return GetItem(incidents[clipIndex - 1]);
        }

        protected virtual TTimelineItem GetAtNextItemInRow(CustomerClipRowBaseViewModel clip, RowViewModel row)
        {
            var incidents = row.Incidents.ToArraySynced().OrderBy(i => i.Index).ToArray();
            int clipIndex = incidents.IndexOf(x => x.Id == clip.SyncId);
            if (clipIndex < 0)
            {
                return default;
            }

            // The last incident wraps to the first; with three incidents and the clip at 2, the
            // result is the incident at index 0.
            if (clipIndex == incidents.Length - 1)
            {
                return GetItem(incidents.FirstOrDefault());
            }

            return GetItem(incidents[clipIndex + 1]);
        }

        protected TInterval GetNextInterval<TInterval>(IntervallineViewModel item)
            where TInterval : IntervallineViewModel
        {
            // Timeline is set by Init, so this needs Init to have run.
            var intervals = Timeline.IntervalsLine;
            if (item == null)
            {
                return null;
            }

            int prevIndex = intervals.IndexOf(item);
            if (prevIndex < 0)
            {
                return null;
            }
            // With a single interval there is nowhere to move, so the result is null rather than
            // the same interval.
            if (intervals.Count == 1)
            {
                return null;
            }
            prevIndex += 1;
            // Past the end it wraps to the first interval. Example: three intervals with the item
            // at 2 gives index 3, which is not below Count, so intervals[0] is returned. The as
            // cast yields null when that interval is not a TInterval.
            return (prevIndex < intervals.Count ? intervals[prevIndex] : intervals[0]) as TInterval;
        }

        protected TInterval GetPreviousInterval<TInterval>(IntervallineViewModel item)
            where TInterval : IntervallineViewModel
        {
            var intervals = Timeline.IntervalsLine;
            if (item == null)
            {
                return null;
            }

            int prevIndex = intervals.IndexOf(item);
            if (prevIndex < 0)
            {
                return null;
            }
            if (intervals.Count == 1)
            {
                return null;
            }
            prevIndex -= 1;
            // Before the start it wraps to the last one, intervals[^1]; for the item at 0 the
            // index becomes -1. As in GetNextInterval, a non-TInterval result becomes null.
            return (prevIndex < 0 ? intervals[^1] : intervals[prevIndex]) as TInterval;
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            // After an explicit Dispose the finalizer is suppressed, so cleanup does not run a
            // second time from the finalizer.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Overrides should call this base method, or Disposables will not be released.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Disposables.Dispose();
            }
        }

        public virtual void FilterApplied(AppliedTimelineFilters filters)
        {
        }

        /// <summary>
        /// Bookmark and segment operations throw unless a derived bridge overrides them; the
        /// CanCreate checks throw too rather than returning false.
        /// </summary>
        public virtual Task CreateTimelineBookmarkAtPositionAsync(double position)
        {
            throw new NotSupportedException();
        }

        public virtual Task DeleteTimelineBookmarkAsync(BookmarkViewModel bookmark)
        {
            throw new NotSupportedException();
        }

        public virtual Task<Segment> CreateTimelineSegmentAtPositionAsync(SegmentTypeGenericModel segmentType, double position, double? currentViewEndTime)
        {
            throw new NotSupportedException();
        }

        public virtual Task<Segment> CreateTimelineSegmentAtCurrentPositionAsync(SegmentTypeGenericModel segmentType)
        {
            throw new NotSupportedException();
        }

        public virtual bool CanCreateTimelineSegmentAtPosition(double position)
        {
            throw new NotSupportedException();
        }

        public virtual bool CanCreateTimelineSegmentAtCurrentPosition()
        {
            throw new NotSupportedException();
        }

        public virtual Task EditSegmentAsync(TimelineSegmentViewModel segment, string modelTypeId, string name, SKColor color)
        {
            throw new NotSupportedException();
        }

        public virtual Task DeleteTimelineSegmentAsync(TimelineSegmentViewModel segment)
        {
            throw new NotSupportedException();
        }
    }
}
