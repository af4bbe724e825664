/*
 * Backs one playlist row for a customer clip: it wraps a CustomerClipState model, writes edits
 * back into the model's clip data and raises change notifications for the bound columns. Timing
 * getters read through an IPlaybackTimings object that each derived class builds in InitTimings,
 * while the setters write into the model's Timings record, so both describe the same clip.
 * Reactive subscriptions made in the constructor keep derived values (in/out points, badge
 * tooltip, message composer) in step with their inputs. Sync merges a newer server copy field by
 * field and posts notifications through the dispatcher. Every subscription and the lazily made
 * composer live in Disposables, which Dispose releases.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using ReactiveUI;
using Splat.ModeDetection;
using Pelberia.Client;
using Pelberia.Client.Attributes;
using Pelberia.Client.Controls.Avalonia;
using Pelberia.Data;
using Pelberia.Editor.Data;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.Infrastructure.Services.Sports;
using Pelberia.Editor.Infrastructure.Utilities;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Model.Playback;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Services.Sport;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Messages;
using Pelberia.Editor.ViewModel.Playlist;
using Pelberia.Editor.ViewModel.Services.Messaging;
using LanvaLix.Assets;
using LanvaLix.Editor;
using LanvaLix.Sport;
using LanvaLix.Tagging;
using VideoSource = LanvaLix.Assets.VideoSource;

namespace Pelberia.Editor.ViewModel.Panels;

/// <summary>
/// Abstract row base: derived classes supply ContentType, the timing object, cloning and optionally
/// media and trim behaviour; the debugger shows the DebuggerDisplay summary of order, title, type,
/// group flag and duration.
/// </summary>
[DebuggerDisplay("{DebuggerDisplay}")]
public abstract class CustomerClipRowBaseViewModel
    : MediaSyncRowBaseViewModel<CustomerClipState>,
        ISetNotifiableMediaContent,
        IPlaybackRange,
        ISportsContentHost,
        IPlaylistViewColumnContent,
        IPlaybackTimings,
        IShuffleItem,
        IDisposable,
        IClipWithWatchStats,
        IExportContent
{
    /// <summary>
    /// Sort keys this row has written through its indexer for user tag category columns, kept so
    /// ClearUserTagCategorySortValues can blank exactly those entries later.
    /// </summary>
    private readonly HashSet<string> _userTagCategorySortKeys = new(StringComparer.Ordinal);

    /// <summary>
    /// Test-only path: it leaves Dispatcher, the services, PlaybackTimings, SportsData and ThisClip
    /// unassigned and makes none of the constructor's subscriptions.
    /// </summary>
    [TestsDependencyConstructor]
    protected CustomerClipRowBaseViewModel(CustomerClipState model)
        : base(model, null)
    {
    }

    protected CustomerClipRowBaseViewModel(
        CustomerClipState model,
        ISportsContent sportsData,
        IDispatcher dispatcher,
        IAppConfigurationService appConfigurationService,
        IClipTrimService clipTrimService
    )
        : base(model, dispatcher)
    {
        if (model == null)
            throw new ArgumentNullException(nameof(model));

        Dispatcher = dispatcher;
        AppConfigurationService = appConfigurationService;
        ClipTrimService = clipTrimService;

        // InitTimings is abstract and called here, so a derived override runs before the derived
        // constructor body and can rely only on the model argument and field initializers.
        PlaybackTimings = InitTimings(model);
        ThisClip = this;
        SportsData = sportsData;
        // Extend runs after PlaybackTimings and ThisClip are set, so the sports content sees a row
        // whose timings already exist; with no sports content this is skipped.
        SportsData?.Extend(this);

        // Skip(1) drops the value WhenAnyValue emits on subscribing, so the media range properties
        // are announced only when StartTime or EndTime really change.
        this.WhenAnyValue(x => x.StartTime, x => x.EndTime)
            .Skip(1)
            .Subscribe(_ =>
            {
                RaisePropertyChanged(nameof(MediaInPointTime), nameof(MediaOutPointTime));
            })
            .DisposeWith(Disposables);

        // InPointTime and OutPointTime are derived from the trim values and the start, so any of
        // the four changing re-announces both.
        this.WhenAnyValue(x => x.TrimInTime, x => x.TrimOutTime, x => x.StartTime, x => x.EndTime)
            .Skip(1)
            .Subscribe(_ =>
            {
                RaisePropertyChanged(nameof(InPointTime), nameof(OutPointTime));
            })
            .DisposeWith(Disposables);

        // No Skip here: the first emission builds BadgesToolTip once during construction, and
        // later changes to any of the four flags rebuild it.
        this.WhenAnyValue(
                x => x.HasTextOverlay,
                x => x.HasTrimming,
                x => x.IsSlide,
                x => x.HasMessages
            )
            .Subscribe(_ =>
            {
                UpdateBadgesTooltip();
            })
            .DisposeWith(Disposables);

        // Opening the flyout lazily creates the message composer via ComposeNewMessageViewModel,
        // announces it to the flyout's box (which read nothing if the row could not make it when the
        // box was built, e.g. before the user's profile was complete) and lets it load; closing it
        // does nothing.
        this.WhenAnyValue(x => x.IsMessageFlyoutOpenIndication)
            .Skip(1)
            .SubscribeAsync(async isOpen =>
            {
                if (isOpen)
                {
                    RaisePropertyChanged(nameof(ComposeNewMessageViewModel));
                    await ComposeNewMessageViewModel.HandleOpen();
                }
            })
            .DisposeWith(Disposables);
    }

    public abstract MediaContentType ContentType { get; }

    /// <summary>
    /// Keeps sources of the requested type, converts each with MediaSourceFactory, keeps those that
    /// are TSourceType and returns the first, or default (null for reference types) when the clip
    /// or its source list is missing.
    /// </summary>
    protected TSourceType RetrieveMediaSource<TSourceType>(MediaSourceType type)
    {
        if (Model.Data.CustomerClip?.MediaSources == null)
            return default;
        return Model
            .Data.CustomerClip.MediaSources.Where(ms => ms.SourceType == type)
            .Select(MediaSourceFactory.Create)
            .OfType<TSourceType>()
            .FirstOrDefault();
    }

    /// <summary>
    /// Same filtering as RetrieveMediaSource but returns every match lazily; the query runs again
    /// each time the result is enumerated.
    /// </summary>
    protected IEnumerable<TSourceType> RetrieveMediaSources<TSourceType>(MediaSourceType type)
    {
        if (Model.Data.CustomerClip?.MediaSources == null)
        {
            return Enumerable.Empty<TSourceType>();
        }

        return Model
            .Data.CustomerClip.MediaSources.Where(ms => ms.SourceType == type)
            .Select(MediaSourceFactory.Create)
            .OfType<TSourceType>();
    }

    /// <summary>
    /// Falls back to the model's video sources when none are passed, converts each with the
    /// configured delivery host and returns the first conversion that is not null.
    /// </summary>
    protected TSource RetrieveVideoSource<TSource>(IEnumerable<VideoSource> vSources = null)
        where TSource : class, IMediaSource
    {
        vSources ??= Model.GetVideoSources();
        if (vSources == null)
            return null;
        return vSources
            .Select(a =>
                VideoSourceFactory.Create<TSource>(a, AppConfigurationService.VideoDeliveryHost)
            )
            .FirstOrDefault(st => st != null);
    }

    /// <summary>
    /// Returns every non-null conversion of the given or model video sources, lazily, and an empty
    /// sequence when there are none.
    /// </summary>
    protected IEnumerable<TSource> RetrieveVideoSources<TSource>(
        IEnumerable<VideoSource> vSources = null
    )
        where TSource : class, IMediaSource
    {
        vSources ??= Model.GetVideoSources();
        if (vSources == null || !vSources.Any())
            return Enumerable.Empty<TSource>();
        return vSources
            .Select(src =>
                VideoSourceFactory.Create<TSource>(src, AppConfigurationService.VideoDeliveryHost)
            )
            .Where(src => src != null);
    }

    /// <summary>
    /// Set to this row in the constructor so a column can bind to the row itself as its content.
    /// </summary>
    public IPlaylistViewColumnContent ThisClip { get; set; }

    public string TagsInfo { get; set; }

    public string SportTagsInfo { get; set; }

    public string NonSportTagsInfo { get; set; }

    public string TeamTagsInfo { get; set; }

    public string PlayerTagsInfo { get; set; }

    public string ResultTagsInfo { get; set; }

    public string PlayTypeInfo { get; set; }

    public string PlayCallInfo { get; set; }

    public string SegmentName { get; private set; }

    public virtual bool IsWatchedPercentSupported { get; set; }

    /// <summary>
    /// Writes straight into the clip data and notifies only on a real change; unlike Title it does
    /// not raise a model change.
    /// </summary>
    public virtual bool IsFlagged
    {
        get => Model.Data.CustomerClip.IsFlagged;
        set
        {
            if (Model.Data.CustomerClip.IsFlagged != value)
            {
                Model.Data.CustomerClip.IsFlagged = value;
                RaisePropertyChanged();
            }
        }
    }

    public GameRef GameRef => GetModel().Data.CustomerClip.Game;

    public SportEventRef EventRef => GetModel().Data.CustomerClip.Event;

    public override IPlaybackContent Content => this;

    /// <summary>
    /// The getter reads the timing object, the setter writes Timings.StartIn; null is stored as 0,
    /// and Convert.ToInt32 throws OverflowException for values above int.MaxValue.
    /// </summary>
    public virtual ulong? StartTime
    {
        get { return PlaybackTimings.StartTime; }
        set
        {
            Model.Data.CustomerClip.Timings.StartIn = Convert.ToInt32(value ?? 0);
            RaisePropertyChanged(nameof(StartTime), nameof(HasTrimming), nameof(Duration));
            RaiseModelChanged(nameof(StartTime));
        }
    }

    /// <summary>
    /// Mirrors StartTime but writes Timings.StartOut; null is stored as 0.
    /// </summary>
    public virtual ulong? EndTime
    {
        get => PlaybackTimings.EndTime;
        set
        {
            Model.Data.CustomerClip.Timings.StartOut = Convert.ToInt32(value ?? 0);
            RaisePropertyChanged(nameof(EndTime), nameof(HasTrimming), nameof(Duration));
            RaiseModelChanged(nameof(EndTime));
        }
    }

    public ulong? TrimInTime
    {
        // A missing or zero trim-in reads as null, so a stored 0 and no trim look the same; for
        // example 1500 reads as 1500 and 0 reads as null.
        get => PlaybackTimings?.TrimInTime is { } p && p > 0 ? p : null;
        set
        {
            Model.Data.CustomerClip.Timings.TrimIn = GetAdjustedTimeForModel(value);
            RaisePropertyChanged(nameof(TrimInTime), nameof(HasTrimming), nameof(Duration));
            RaiseModelChanged(nameof(TrimInTime));
        }
    }

    /// <summary>
    /// Default conversion used by both trim setters: null becomes 0 and values above int.MaxValue
    /// throw; derived classes may adjust the stored value.
    /// </summary>
    protected virtual int GetAdjustedTimeForModel(ulong? time) => Convert.ToInt32(time ?? 0);

    public ulong? TrimOutTime
    {
        // Like TrimInTime, a zero or missing trim-out reads as null.
        get => PlaybackTimings?.TrimOutTime is { } p && p > 0 ? p : null;
        set
        {
            Model.Data.CustomerClip.Timings.TrimOut = GetAdjustedTimeForModel(value);
            RaisePropertyChanged(nameof(TrimOutTime), nameof(HasTrimming), nameof(Duration));
            RaiseModelChanged(nameof(TrimOutTime));
        }
    }

    /// <summary>
    /// Null whenever no trim-in is set; otherwise the relative start comes from the playback range
    /// extension.
    /// </summary>
    public ulong? InPointTime
    {
        get
        {
            if (TrimInTime is not { } trimInTime)
                return null;
            return this.GetRelativePlaybackStartTime();
        }
        set
        {
            ulong? trimIn;

            // Null clears the trim-in, writing only when one exists so no needless model change is
            // raised.
            if (value == null)
            {
                if (TrimInTime is not null)
                    TrimInTime = null;
            }
            else
            {
                // The value is relative to StartTime: with StartTime 10000 and value 2000, trimIn
                // is 12000.
                var startTime = StartTime ?? 0;

                trimIn = startTime + value;

                // A trim-in past the current trim-out is ignored without error; with TrimOutTime
                // 11000 the 12000 above is not stored.
                if (TrimOutTime is not null)
                {
                    if (trimIn <= TrimOutTime.Value)
                        TrimInTime = trimIn;
                }
                else
                    TrimInTime = trimIn;
            }

            // Raised and reported even when the value was rejected, so listeners receive the
            // current InPointTime, which may differ from the requested one.
            RaisePropertyChanged(nameof(InPointTime));
            InPointTimeSet?.Invoke(InPointTime);
        }
    }

    public ulong? OutPointTime
    {
        get
        {
            if (TrimOutTime is not { } trimOutTime)
                return null;
            return this.GetRelativePlaybackEndTime();
        }
        set
        {
            // Mirror of InPointTime: the value is offset by StartTime and stored only if it is not
            // before an existing trim-in.
            ulong? trimOut;

            if (value == null)
            {
                if (TrimOutTime is not null)
                    TrimOutTime = null;
            }
            else
            {
                var startTime = StartTime ?? 0;

                trimOut = startTime + value;
                if (TrimInTime is not null)
                {
                    if (TrimInTime.Value <= trimOut)
                        TrimOutTime = trimOut;
                }
                else
                    TrimOutTime = trimOut;
            }

            RaisePropertyChanged(nameof(OutPointTime));
            // Listeners receive the OutPointTime actually in effect after the checks above.
            OutPointTimeSet?.Invoke(OutPointTime);
        }
    }

    /// <summary>
    /// Both media range values are recomputed on every read and re-announced by the
    /// StartTime/EndTime subscription in the constructor.
    /// </summary>
    public ulong? MediaInPointTime => GetPlaybackRangeStartTime();

    public ulong? MediaOutPointTime => GetPlaybackRangeEndTime();

    public virtual ulong? Duration => PlaybackTimings.GetPlaybackDuration();

    public virtual bool DurationIsReadOnly => true;

    public virtual bool DurationIsVisible => true;

    /// <summary>
    /// Lets code outside this class refresh the Order binding without changing the value.
    /// </summary>
    internal void RaiseOrderChanged()
    {
        RaisePropertyChanged(nameof(Order));
    }

    internal void RaiseSimpleTextOverlayChanged()
    {
        RaisePropertyChanged(nameof(SimpleTextOverlay));
    }

    /// <summary>
    /// True only when the model carries overlay JSON text that is non-empty.
    /// </summary>
    public bool HasTextOverlayJson => !string.IsNullOrEmpty(Model.Data?.TextOverlay?.Json);

    /// <summary>
    /// Slides never report a text overlay, even when overlay JSON exists.
    /// </summary>
    public virtual bool HasTextOverlay => HasTextOverlayJson && !IsSlide;

    /// <summary>
    /// A missing stats object counts as no messages; HasUnreadMessages follows the same rule.
    /// </summary>
    public virtual bool HasMessages => ClipMessageStats is { TotalMessages: > 0 };

    public virtual bool HasUnreadMessages => ClipMessageStats is { UnreadMessages: > 0 };

    private ThreadModel _clipMessageStats;

    public ThreadModel ClipMessageStats
    {
        get => _clipMessageStats;
        // A new stats object also re-announces the message flags and LastMessageText that derive
        // from it.
        set
        {
            if (_clipMessageStats != value)
            {
                _clipMessageStats = value;
                RaisePropertyChanged(
                    nameof(ClipMessageStats),
                    nameof(HasMessages),
                    nameof(HasUnreadMessages),
                    nameof(LastMessageText)
                );
            }
        }
    }

    public virtual bool CanStartLate => false;

    /// <summary>
    /// True when either side is trimmed; both checks are extension methods on this row.
    /// </summary>
    public virtual bool HasTrimming => this.HasTrimIn() || this.HasTrimOut();

    public virtual bool IsSlide => false;

    public virtual bool CanEditSimpleTextOverlay => true;

    public bool IsGroup => Model.Data.CustomerClip.IsGroup;

    /// <summary>
    /// GroupTitle derives from GroupParent, so both are raised together; it starts as
    /// GridGroupKey.Empty.
    /// </summary>
    public GridGroupKey GroupParent
    {
        get => _groupParent;
        set
        {
            if (value == _groupParent)
                return;
            _groupParent = value;
            RaisePropertyChanged(nameof(GroupParent));
            RaisePropertyChanged(nameof(GroupTitle));
        }
    }

    public string GroupTitle => GroupParent.Title;

    private int _groupOrder;

    public int GroupOrder
    {
        get => _groupOrder;
        set
        {
            if (value == _groupOrder)
                return;

            _groupOrder = value;
            RaisePropertyChanged(nameof(GroupOrder));
        }
    }

    /// <summary>
    /// Converts the base class media sync state into a cache state for display.
    /// </summary>
    public CacheState Cached => MediaSyncState.ToCacheState();

    public void FillTagInfo(ITagsInfoProvider tagsInfoProvider) =>
        FillTagInfo(tagsInfoProvider, Array.Empty<string>());

    /// <summary>
    /// Builds every tag summary string from the current Tags; a null column list is treated as
    /// empty, which leaves existing category sort values untouched.
    /// </summary>
    public void FillTagInfo(
        ITagsInfoProvider tagsInfoProvider,
        IReadOnlyCollection<string> visibleUserTagCategoryColumns
    )
    {
        TagsInfo = tagsInfoProvider.GetInfo(Tags);
        SportTagsInfo = tagsInfoProvider.GetInfo(Tags.GetSportEventTags());

        var columns = visibleUserTagCategoryColumns ?? Array.Empty<string>();
        var nonSportTags = Tags.GetUserTagsColumnTags(tagsInfoProvider, true).ToArray();
        NonSportTagsInfo = tagsInfoProvider.GetInfo(nonSportTags);

        PlayerTagsInfo = tagsInfoProvider.GetPlayersInfo(Tags);
        // A result from the sports content takes precedence, then the tag-derived result, then an
        // empty string so the column never shows null.
        ResultTagsInfo =
            SportsData.TryGetResult() ?? tagsInfoProvider.GetResultInfo(Tags) ?? string.Empty;
        TeamTagsInfo = tagsInfoProvider.GetTeamsInfo(Tags, GameRef);
        PlayTypeInfo = tagsInfoProvider.GetPlayType(Tags, true);
        PlayCallInfo = tagsInfoProvider.GetPlayCall(Tags, false);

        // Category sort values are written through the indexer before the batch notification
        // below.
        UpdateUserTagCategorySortValues(tagsInfoProvider, columns);

        // Every tag summary string raises a change so bound columns show the new values.
        RaisePropertyChanged(
            nameof(TagsInfo),
            nameof(SportTagsInfo),
            nameof(NonSportTagsInfo),
            nameof(PlayerTagsInfo),
            nameof(ResultTagsInfo),
            nameof(TeamTagsInfo),
            nameof(PlayTypeInfo),
            nameof(PlayCallInfo)
        );
    }

    /// <summary>
    /// For each visible category, computes the column's display text and stores it under that
    /// category's sort key, skipping keys whose stored text already matches; keys for categories no
    /// longer passed in keep their old value until ClearUserTagCategorySortValues runs.
    /// </summary>
    private void UpdateUserTagCategorySortValues(
        ITagsInfoProvider tagsInfoProvider,
        IReadOnlyCollection<string> categoryNames
    )
    {
        if (categoryNames is not { Count: > 0 })
            return;

        foreach (var categoryName in categoryNames)
        {
            var sortKey = PlaylistUserTagCategoryColumnIds.ForCategory(categoryName);
            var tags = Tags.GetTagsForCategoryColumn(categoryName, tagsInfoProvider);
            var display = tags.FormatCategoryColumnDisplay(tagsInfoProvider) ?? string.Empty;
            if ((this[sortKey] as string) == display)
                continue;
            this[sortKey] = display;
            _userTagCategorySortKeys.Add(sortKey);
        }
    }

    /// <summary>
    /// Blanks each recorded sort key with an empty string rather than removing it, and forgets the
    /// key.
    /// </summary>
    protected void ClearUserTagCategorySortValues()
    {
        if (_userTagCategorySortKeys.Count == 0)
            return;

        // Iterates a copy because removing from the HashSet while enumerating it would throw
        // InvalidOperationException.
        foreach (var sortKey in _userTagCategorySortKeys.ToList())
        {
            this[sortKey] = string.Empty;
            _userTagCategorySortKeys.Remove(sortKey);
        }
    }

    /// <summary>
    /// A null edit clears the segment name; otherwise the name of the segment holding this clip in
    /// that edit is used, and a notification is raised only if the name changed.
    /// </summary>
    public void FillSegmentInfo(CustomerEditState edit)
    {
        var segmentName =
            edit == null
                ? null
                : GetModel().GetSegmentForClip(edit)?.Name;
        if (SegmentName == segmentName)
            return;

        SegmentName = segmentName;
        RaisePropertyChanged(nameof(SegmentName));
    }

    public ISportsContent SportsData { get; }

    public virtual IEnumerable<ContextMenuItemViewModel> MenuItems => Enumerable.Empty<ContextMenuItemViewModel>();

    public virtual bool CanShowMenu => MenuItems.Any();

    /// <summary>
    /// Lets the sports content write values through the row's own indexer.
    /// </summary>
    object ISportsContentHost.this[string key] { set => this[key] = value; }

    private string _badgesToolTip;

    public string BadgesToolTip
    {
        get => _badgesToolTip;
        set => Set(ref _badgesToolTip, value);
    }

    private bool _isActive;

    /// <summary>
    /// RaisePropertyChanged is called after Set only when Set reports a change.
    /// </summary>
    public bool IsActive
    {
        get => _isActive;
        set
        {
            if (Set(ref _isActive, value))
                RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Title and Comments write the clip data and raise both a property and a model change, and
    /// only on a real change.
    /// </summary>
    public string Title
    {
        get => Model.Data.CustomerClip.Title;
        set
        {
            if (Model.Data.CustomerClip.Title != value)
            {
                Model.Data.CustomerClip.Title = value;
                RaisePropertyChanged();
                RaiseModelChanged();
            }
        }
    }

    /// <summary>
    /// Created once on first read with the current EditId and Id as named arguments and registered
    /// in Disposables; the ids are fixed at creation, so a later Id change from Sync does not reach
    /// an existing composer.
    /// </summary>
    public ComposeNewMessageViewModel ComposeNewMessageViewModel =>
        _composeNewMessageViewModel ??= DependencyResolver
            .Container.CreateInstance<ComposeNewMessageViewModel>(
                ("editId", EditId),
                ("clipId", Id)
            )
            .DisposeWith(Disposables);

    /// <summary>
    /// Owns the constructor subscriptions and the composer; disposing the row disposes them all,
    /// and Rx disposes anything added after that at once.
    /// </summary>
    public CompositeDisposable Disposables { get; } = new();

    private string DebuggerDisplay =>
        $"[{Order}] {Title} {ContentType} IsGroup: {IsGroup} Duration: {Duration}";

    public override string ToString() => DebuggerDisplay;

    /// <summary>
    /// The model is updated immediately; the notification is raised inline on the dispatcher thread
    /// and queued with BeginInvoke from any other thread.
    /// </summary>
    public int Order
    {
        get => Model.Data.CustomerClip.Order;
        set
        {
            if (Model.Data.CustomerClip.Order == value)
            {
                return;
            }

            Model.Data.CustomerClip.Order = value;
            if (Dispatcher.CheckAccess())
            {
                RaisePropertyChanged();
            }
            else
            {
                Dispatcher.BeginInvoke(() => RaisePropertyChanged());
            }
        }
    }

    public string Comments
    {
        get => Model.Data.CustomerClip.Comments;
        set
        {
            if (Model.Data.CustomerClip.Comments != value)
            {
                Model.Data.CustomerClip.Comments = value;
                RaisePropertyChanged();
                RaiseModelChanged();
            }
        }
    }

    public string LastMessageText => ClipMessageStats?.LastMessage?.DisplayTextWithInitials;

    public string SimpleTextOverlay
    {
        get => Model.Data.CustomerClip.SimpleTextOverlay;
        set
        {
            if (Model.Data.CustomerClip.SimpleTextOverlay != value)
            {
                Model.Data.CustomerClip.SimpleTextOverlay = value;
                RaisePropertyChanged();
                RaiseModelChanged();
            }
        }
    }

    /// <summary>
    /// Setting null while no overlay exists returns early because both sides are null, so no empty
    /// TextOverlay is created; otherwise the overlay object is made on demand.
    /// </summary>
    public string TextOverlayJson
    {
        get => Model.Data.TextOverlay?.Json;
        set
        {
            if (Model.Data.TextOverlay?.Json == value)
                return;

            Model.Data.TextOverlay ??= new();
            Model.Data.TextOverlay.Json = value;
            RaisePropertyChanged();
            RaisePropertyChanged(nameof(HasTextOverlay));
            RaiseTextOverlayModelChanged();
        }
    }

    public object GetSportsData(string key) => GetModel().GetSportsData(key);

    /// <summary>
    /// Tags list for current customer clip
    /// </summary>
    public IEnumerable<EventTag> Tags => Model?.Data?.Tags ?? Enumerable.Empty<EventTag>();

    public virtual string Position => null;

    public TextOverlay TextOverlay => Model.Data.TextOverlay;

    /// <summary>
    /// Pushed by RequestOpenNewMessageFlyout and exposed read-only through
    /// MessageFlyoutOpenNotifier.
    /// </summary>
    private readonly Subject<Unit> _messageFlyoutOpenNotifier = new();

    public virtual bool CanTrim { get; } = true;

    public virtual bool CanSwitchPlayerMode { get; } = true;

    /// <summary>
    /// Must return the timing object that the getters read; it is called once, from the
    /// constructor.
    /// </summary>
    protected abstract IPlaybackTimings InitTimings(CustomerClipState model);

    private GridGroupKey _groupParent = GridGroupKey.Empty;

    /// <summary>
    /// Raised by the in/out point setters after their checks, carrying the value in effect.
    /// </summary>
    public event Action<ulong?> InPointTimeSet;
    public event Action<ulong?> OutPointTimeSet;
    private ComposeNewMessageViewModel _composeNewMessageViewModel;
    private bool _isMessageFlyoutOpenIndication;

    protected IDispatcher Dispatcher { get; }

    protected IClipTrimService ClipTrimService { get; }

    protected IAppConfigurationService AppConfigurationService { get; }

    protected IPlaybackTimings PlaybackTimings { get; }
    public virtual ulong MinimumStartTime => 0;

    public abstract CustomerClipRowBaseViewModel Clone();

    public abstract CustomerClipRowBaseViewModel CloneForCustomEdit();

    /// <summary>
    /// Returns the factory result for the first source whatever its type, unlike
    /// RetrieveMediaSource, which filters by type; null when the clip has no source list.
    /// </summary>
    public virtual IMediaSource GetMediaSource()
    {
        var sources = Model.Data.CustomerClip?.MediaSources;
        if (sources == null)
            return null;

        return sources.Select(MediaSourceFactory.Create).FirstOrDefault();
    }

    public override string Id => Model.Data.CustomerClip?.Id;
    public Guid TransientId => Model.TransientId;

    /// <summary>
    /// Writes only when clip data exists, but raises a notification in every case.
    /// </summary>
    public uint? WatchedPercent
    {
        get => Model.Data.CustomerClip?.WatchedPercent;
        set
        {
            if (Model.Data.CustomerClip != null)
            {
                Model.Data.CustomerClip.WatchedPercent = value;
            }

            RaisePropertyChanged();
        }
    }

    public string EditId => Model.Data.CustomerClip?.Edit?.Id;

    /// <summary>
    /// Ignores a null model or one whose version is older than the current one; an equal version
    /// still merges, so repeating a Sync is harmless.
    /// </summary>
    public virtual void Sync(CustomerClipState model)
    {
        if (model == null || Model.Version > model.Version)
            return;

        var positionsChanged = false;

        // Each field is copied only when it differs, and its notification is posted through
        // Dispatcher.BeginInvoke rather than raised directly.
        if (Model.Data.CustomerClip.Id != model.Data.CustomerClip.Id)
        {
            Model.Data.CustomerClip.Id = model.Data.CustomerClip.Id;
            Dispatcher.BeginInvoke(() => RaisePropertyChanged(nameof(Id), nameof(IsTransient)));
        }

        if (Model.Data.CustomerClip.Title != model.Data.CustomerClip.Title)
        {
            Model.Data.CustomerClip.Title = model.Data.CustomerClip.Title;
            Dispatcher.BeginInvoke(() => RaisePropertyChanged(nameof(Title)));
        }

        if (Model.Data.CustomerClip.Comments != model.Data.CustomerClip.Comments)
        {
            Model.Data.CustomerClip.Comments = model.Data.CustomerClip.Comments;
            Dispatcher.BeginInvoke(() => RaisePropertyChanged(nameof(Comments)));
        }

        if (Model.Data.CustomerClip.Game?.Id != model.Data.CustomerClip.Game?.Id)
        {
            Model.Data.CustomerClip.Game = model.Data.CustomerClip.Game;
            Dispatcher.BeginInvoke(() => RaisePropertyChanged(nameof(GameRef)));
        }

        // Color is copied without any notification.
        if (Model.Data.CustomerClip.Color != model.Data.CustomerClip.Color)
        {
            Model.Data.CustomerClip.Color = model.Data.CustomerClip.Color;
        }

        // Any timing or group duration change sets positionsChanged so EndTime and Duration are
        // announced once at the end; StartOut and GroupDuration rely on that alone.
        if (Model.Data.CustomerClip.Timings.StartIn != model.Data.CustomerClip.Timings.StartIn)
        {
            Model.Data.CustomerClip.Timings.StartIn = model.Data.CustomerClip.Timings.StartIn;
            positionsChanged = true;
            Dispatcher.BeginInvoke(() =>
                RaisePropertyChanged(nameof(StartTime), nameof(HasTrimming))
            );
        }

        if (Model.Data.CustomerClip.Timings.StartOut != model.Data.CustomerClip.Timings.StartOut)
        {
            Model.Data.CustomerClip.Timings.StartOut = model.Data.CustomerClip.Timings.StartOut;
            positionsChanged = true;
        }

        if (Model.Data.CustomerClip.Timings.TrimIn != model.Data.CustomerClip.Timings.TrimIn)
        {
            Model.Data.CustomerClip.Timings.TrimIn = Convert.ToInt32(
                model.Data.CustomerClip.Timings.TrimIn
            );
            positionsChanged = true;
            Dispatcher.BeginInvoke(() =>
                RaisePropertyChanged(nameof(TrimInTime), nameof(HasTrimming))
            );
        }

        if (Model.Data.CustomerClip.Timings.TrimOut != model.Data.CustomerClip.Timings.TrimOut)
        {
            Model.Data.CustomerClip.Timings.TrimOut = Convert.ToInt32(
                model.Data.CustomerClip.Timings.TrimOut
            );
            positionsChanged = true;
            Dispatcher.BeginInvoke(() =>
                RaisePropertyChanged(nameof(TrimOutTime), nameof(HasTrimming))
            );
        }

        if (Model.Data.CustomerClip.GroupDuration != model.Data.CustomerClip.GroupDuration)
        {
            Model.Data.CustomerClip.GroupDuration = model.Data.CustomerClip.GroupDuration;
            positionsChanged = true;
        }

        if (Model.Data.CustomerClip.IsFlagged != model.Data.CustomerClip.IsFlagged)
        {
            Model.Data.CustomerClip.IsFlagged = model.Data.CustomerClip.IsFlagged;
            Dispatcher.BeginInvoke(() => RaisePropertyChanged(nameof(IsFlagged)));
        }

        if (
            Model.Data.CustomerClip.SimpleTextOverlay != model.Data.CustomerClip.SimpleTextOverlay
        )
        {
            Model.Data.CustomerClip.SimpleTextOverlay = model
                .Data
                .CustomerClip
                .SimpleTextOverlay;
            Dispatcher.BeginInvoke(() => RaisePropertyChanged(nameof(SimpleTextOverlay)));
        }

        if (positionsChanged)
        {
            Dispatcher.BeginInvoke(() => RaisePropertyChanged(nameof(EndTime), nameof(Duration)));
        }

        // Version and Updated are always copied last, even when no field differed, so later older
        // copies are rejected.
        Model.Version = model.Version;
        Model.Data.CustomerClip.Updated = model.Data.CustomerClip.Updated;
    }

    /// <summary>
    /// Replaces the overlay data wholesale with no version check and re-announces the three overlay
    /// properties through the dispatcher.
    /// </summary>
    public virtual void Sync(TextOverlayState textOverlay)
    {
        Model.Data.TextOverlay = textOverlay.Data;
        Dispatcher.BeginInvoke(() =>
        {
            RaisePropertyChanged(nameof(HasTextOverlay));
            RaisePropertyChanged(nameof(TextOverlayJson));
            RaisePropertyChanged(nameof(SimpleTextOverlay));
        });
    }

    public virtual ulong GetPlaybackStartTime() => PlaybackTimings.GetPlaybackStartTime();

    public virtual ulong GetPlaybackEndTime() => PlaybackTimings.GetPlaybackEndTime();

    /// <summary>
    /// Yields at most one trimming: the inner trim when either side is set, otherwise an empty
    /// sequence.
    /// </summary>
    public virtual IEnumerable<TrimmingBase> GetTrimmings()
    {
        if (HasTrimming)
            return new[] { GetInnerTrimming() };

        return Enumerable.Empty<TrimmingBase>();
    }

    /// <summary>
    /// With useAbsoluteTimings the stored trim values are used as they are; otherwise each is
    /// offset by StartTime, so StartTime 10000 and TrimIn 2000 give Start 12000; an unset side
    /// stays null.
    /// </summary>
    protected TrimmingBase GetInnerTrimming(bool useAbsoluteTimings = true)
    {
        if (!HasTrimming)
            return null;
        if (useAbsoluteTimings)
        {
            return new PlayRangeTrimming
            {
                Start = TrimInTime,
                End = TrimOutTime,
                Type = PlayRangeTrimming.RangeType.InnerTrim,
            };
        }

        return new PlayRangeTrimming
        {
            Start = TrimInTime is { } tin ? (StartTime ?? 0) + tin : null,
            End = TrimOutTime is { } tout ? (StartTime ?? 0) + tout : null,
            Type = PlayRangeTrimming.RangeType.InnerTrim,
        };
    }

    /// <summary>
    /// Delegates to the trim service, which decides whether to apply the in or out point and
    /// returns its outcome.
    /// </summary>
    public virtual bool SetTrimming(TrimmingBase trimming, double? sourceLength)
    {
        return ClipTrimService.SetTrimInOrOut(this, trimming, sourceLength);
    }

    /// <summary>
    /// Equality is whatever the clip state type defines for Equals.
    /// </summary>
    public bool HasTheSameClip(CustomerClipState clip) => Model.Equals(clip);

    public bool HasTheSameClip(CustomerClipRowBaseViewModel clip) =>
        Model.Equals(clip.GetModel());

    public virtual ulong GetPlaybackRangeStartTime() => PlaybackTimings.GetPlaybackRangeStartTime();

    public virtual ulong GetPlaybackRangeEndTime() => PlaybackTimings.GetPlaybackRangeEndTime();

    public virtual void Dispose()
    {
        Disposables.Dispose();
    }

    /// <summary>
    /// Joins the active badge names in a fixed order (messages, overlay, trim, slide) and drops
    /// empty ones; HasMessages with HasTrimming gives "Messages, In Point/Out Point", and no flags
    /// give an empty string.
    /// </summary>
    private void UpdateBadgesTooltip()
    {
        var overlayString = HasTextOverlay ? "Text Overlay" : "";
        var trimString = HasTrimming ? "In Point/Out Point" : "";
        var slideString = IsSlide ? "Slide" : "";
        var messageString = HasMessages ? "Messages" : "";

        string[] toolTipStrings = { messageString, overlayString, trimString, slideString };

        BadgesToolTip = string.Join(", ", toolTipStrings.Where(t => !string.IsNullOrEmpty(t)));
    }

    /// <summary>
    /// Raises only on a real change, which the constructor subscription turns into creating and
    /// opening the composer.
    /// </summary>
    public bool IsMessageFlyoutOpenIndication
    {
        get => _isMessageFlyoutOpenIndication;
        set
        {
            if (value != _isMessageFlyoutOpenIndication)
            {
                _isMessageFlyoutOpenIndication = value;
                RaisePropertyChanged();
            }
        }
    }

    public IObservable<Unit> MessageFlyoutOpenNotifier => _messageFlyoutOpenNotifier;

    /// <summary>
    /// Only signals subscribers of MessageFlyoutOpenNotifier; it does not set
    /// IsMessageFlyoutOpenIndication itself.
    /// </summary>
    public void RequestOpenNewMessageFlyout()
    {
        _messageFlyoutOpenNotifier.OnNext(Unit.Default);
    }
}
