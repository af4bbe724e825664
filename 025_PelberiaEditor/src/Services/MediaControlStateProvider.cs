/*
 * Works out which media-editing controls are usable right now by listening to editor events and
 * exposing read-only capability flags. Each event handler runs on the UI thread and updates one
 * piece of private state: the loaded content descriptor, the source and destination flags, or the
 * playback features. It then queues property-change notifications through the dispatcher for the
 * derived properties that the new state can affect. Derived properties are computed each time they
 * are read, so a notification only tells bindings to read them again. Disposing tears down every
 * subscription, including the panel manager's default-recipient event.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;

using ReactiveUI;

using Serilog;

using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Model.Playback;
using Pelberia.Editor.Model.Services.Interfaces;
using Pelberia.Editor.Services.Interfaces;
using LanvaLix.Editor;

namespace Pelberia.Editor.Services;

public class MediaControlStateProvider : ReactiveObject, IMediaControlStateProvider, IDisposable
{
    private readonly IDispatcher _dispatcher;
    private readonly IScopeAccessProvider _scopeAccess;
    private readonly ActivePanelManager _panelManager;

    /// <summary>
    /// Collects every subscription made in the constructor so that Dispose releases them all
    /// together.
    /// </summary>
    private readonly CompositeDisposable _subscriptions = new();

    public MediaControlStateProvider(
        IEventManager eventsManager,
        IScopeAccessProvider scopeAccess,
        ActivePanelManager panelManager,
        IDispatcher dispatcher)
    {
        _dispatcher = dispatcher ?? throw new ArgumentNullException(nameof(dispatcher));
        _scopeAccess = scopeAccess ?? throw new ArgumentNullException(nameof(scopeAccess));
        _panelManager = panelManager ?? throw new ArgumentNullException(nameof(panelManager));

        // Every editor event subscription asks for UI-thread delivery, so handlers change state on
        // that thread even though their notifications are still queued with BeginInvoke.
        _subscriptions.Add(
            eventsManager.GetEvent<MediaPlayerLoadContentEvent>()
                .Subscribe(UpdateActiveClipContext, ThreadOption.UIThread));

        _subscriptions.Add(
            eventsManager.GetEvent<MediaPlayerUnloadContentEvent>()
                .Subscribe(UpdateActiveClipOnContentUnload, ThreadOption.UIThread));

        _subscriptions.Add(
            eventsManager.GetEvent<ActivePanelChangedEvent>()
                .Subscribe(UpdateActivePanelContext, ThreadOption.UIThread));

        _subscriptions.Add(
            eventsManager.GetEvent<DestinationEditChangedEvent>()
                .Subscribe(UpdateDestinationEditContext, ThreadOption.UIThread));

        _subscriptions.Add(
            eventsManager.GetEvent<PanelUnloadedEvent>()
                .Subscribe(UpdateActiveClipOnPanelUploaded, ThreadOption.UIThread));

        _subscriptions.Add(
            eventsManager.GetEvent<PlaybackFeaturesChangedEvent>()
                .Subscribe(UpdatePlaybackFeaturesContext, ThreadOption.UIThread));

        _subscriptions.Add(
            eventsManager.GetEvent<ApplicationPermissionsChangedEvent>()
                .Subscribe(UpdateScopeAccess, ThreadOption.UIThread));

        // The handler ignores the event payload and reads TargetRecepientPanel again, so the flag
        // follows the manager's current target. DisposeWith detaches the handler when the provider
        // is disposed.
        Observable.FromEventPattern(h => _panelManager.DefaultRecepientPanelChanged += h,
                h => _panelManager.DefaultRecepientPanelChanged -= h)
            .Subscribe(_ =>
            {
                HasDefaultDestinationEdit = _panelManager.TargetRecepientPanel != PanelDescriptor.None;
                _dispatcher.BeginInvoke(() => this.RaisePropertyChanged(
                    nameof(CanAddToDestination),
                    nameof(HasDefaultDestinationEdit)));
            })
            .DisposeWith(_subscriptions);
    }

    public bool HasDefaultDestinationEdit { get; private set; }

    public bool HasActiveDestinationEdit { get; private set; }

    public bool HasActiveSourceEdit { get; private set; }

    /// <summary>
    /// Stays null until the first PlaybackFeaturesChangedEvent arrives, and becomes null again if
    /// an event carries null args; both readers treat null as "feature unavailable".
    /// </summary>
    private PlaybackFeatures PlaybackFeatures { get; set; }

    private bool HasActiveContent => ActiveContent != null;

    /// <summary>
    /// Null means no content is loaded. UpdateActiveClipContext replaces it and Clean clears it;
    /// HasActiveContent and most Can* properties depend on it.
    /// </summary>
    private ContentDescriptor ActiveContent { get; set; }

    public bool CanAddToDestination
    {
        get
        {
            // Writes the three inputs to the log on every read, so frequent binding refreshes
            // produce one entry each.
            Log.Logger?.Test(
                "CanAddToDestination\n\tHasActiveDestinationEdit: {HasActiveDestinationEdit}\n\tHasDefaultDestinationEdit: {HasDefaultDestinationEdit}\n\tHasActiveSourceEdit: {HasActiveSourceEdit}",
                HasActiveDestinationEdit, HasDefaultDestinationEdit, HasActiveSourceEdit);

            // A destination may come from the active edit or the default target, but a source is
            // always required. For example, with only the default target set and a loaded clip,
            // the result is true; with no source it is false whatever the destination.
            return (HasActiveDestinationEdit || HasDefaultDestinationEdit) && HasActiveSourceEdit;
        }
    }

    public bool CanTag => _scopeAccess.Tagging;

    public bool CanCreateClip => HasActiveContent;

    public bool CanStopNewClip => HasActiveContent;

    public bool CanTextOverlay => HasActiveContent && ActiveContent.CanEdit;

    public bool CanTrim => _scopeAccess.Trimming && HasActiveContent && ActiveContent.CanEdit && ActiveContent.CanTrim;

    /// <summary>
    /// The property pattern yields false when PlaybackFeatures is null.
    /// </summary>
    public bool CanUseFrameNavigation => PlaybackFeatures is {CanNavigateByFrames: true};

    public bool CanUseBasicControls => HasActiveContent;

    /// <summary>
    /// Replay needs loaded content that is neither an image nor an IMediaSource; the &amp;&amp;
    /// short-circuit guards against dereferencing a null ActiveContent.
    /// </summary>
    public bool CanReplayClip =>
        CanUseBasicControls && ActiveContent.ContentType != MediaContentType.Image && !ActiveContent.IsMediaSource;

    public bool CanUseAdvancedControls =>
        CanUseBasicControls && MediaContentTypeHelper.IsVideo(ActiveContent.ContentType);

    public bool CanUseRateDirectionControls => CanUseBasicControls && (PlaybackFeatures?.CanChangeRateDirection ?? false);

    /// <summary>
    /// Null rather than a default mode when nothing is loaded.
    /// </summary>
    public StreamPlaybackMode? PlayerMode => HasActiveContent ? ActiveContent.PlayerMode : null;

    public bool IsLivePreview => HasActiveContent && ActiveContent.IsLivePreview;

    public bool CanSwitchPlayerMode =>
        HasActiveContent && ActiveContent.CanEdit && ActiveContent.CanSwitchPlayerMode;

    /// <summary>
    /// Drops the loaded content but leaves HasActiveSourceEdit unchanged; that flag is reset only
    /// by the panel-unload and panel-change handlers.
    /// </summary>
    private void Clean()
    {
        ActiveContent = null;

        _dispatcher.BeginInvoke(() => this.RaisePropertyChanged(
            nameof(CanTextOverlay),
            nameof(PlayerMode),
            nameof(CanTrim),
            nameof(CanAddToDestination),
            nameof(CanUseBasicControls),
            nameof(CanUseAdvancedControls),
            nameof(CanUseRateDirectionControls),
            nameof(HasActiveSourceEdit),
            nameof(CanReplayClip)));
    }

    private void UpdateActiveClipContext(MediaPlayerLoadContentEventArgs args)
    {
        // A load event without content is ignored, and any previously loaded descriptor stays
        // active.
        if (args.Content == null)
            return;

        // The initializer runs before the assignment, so ActiveContent?.EditType still reads the
        // previous descriptor; a load without an EditType keeps the earlier one. CanEdit is false
        // when no playlist type is supplied. ContentId stores the content's hash code for later
        // matching in IsSameContent.
        ActiveContent = new ContentDescriptor
        {
            HostPanel = args.Panel,
            CanTrim = args.Content.CanTrim,
            CanEdit = args.PlaylistType?.CanEdit ?? false,
            CanSwitchPlayerMode = args.Content.CanSwitchPlayerMode,
            ContentType = args.Content.ContentType,
            IsMediaSource = args.Content is IMediaSource,
            EditType = args.EditType ?? ActiveContent?.EditType,
            PlayerMode = args.MediaPlayerMode,
            ContentId = args.Content.GetHashCode(),
            IsLivePreview = args.StartWithLivePreview
        };
        // Loading content counts as an active source whatever the panel's selection state; a later
        // panel change overwrites this flag.
        HasActiveSourceEdit = true;

        _dispatcher.BeginInvoke(() => this.RaisePropertyChanged(
            nameof(CanTextOverlay),
            nameof(CanTag),
            nameof(CanTrim),
            nameof(CanAddToDestination),
            nameof(PlayerMode),
            nameof(CanUseBasicControls),
            nameof(CanUseAdvancedControls),
            nameof(CanUseRateDirectionControls),
            nameof(HasActiveSourceEdit),
            nameof(CanReplayClip)));
    }

    private void UpdateActiveClipOnPanelUploaded(PanelEventArgs args)
    {
        // The source flag is cleared for any unloaded panel. The content itself is cleared only
        // when that panel hosted it.
        HasActiveSourceEdit = false;

        _dispatcher.BeginInvoke(() => this.RaisePropertyChanged(
            nameof(CanAddToDestination),
            nameof(HasActiveSourceEdit)));

        if (!HasActiveContent || !ActiveContent.IsHostedBy(args.PanelDescriptor))
            return;

        Clean();
    }

    private void UpdateActiveClipOnContentUnload(MediaPlayerContentEventArgs args)
    {
        // Content is matched by hash code, so an unload event for different content leaves the
        // active descriptor alone.
        if (!HasActiveContent || !ActiveContent.IsSameContent(args.Content))
            return;

        Clean();
    }

    /// <summary>
    /// The event args are unused; CanTag and CanTrim read _scopeAccess live, so raising change
    /// notifications is enough for them to reflect the new permissions.
    /// </summary>
    private void UpdateScopeAccess(EventArgs args)
    {
        _dispatcher.BeginInvoke(() => this.RaisePropertyChanged(
            nameof(CanTag),
            nameof(CanTextOverlay),
            nameof(CanTrim),
            nameof(CanUseFrameNavigation)));
    }

    private void UpdateDestinationEditContext(EditIdEventArgs args)
    {
        // Null args or a null or empty EditId both mean no active destination edit.
        HasActiveDestinationEdit = !string.IsNullOrEmpty(args?.EditId);

        _dispatcher.BeginInvoke(() => this.RaisePropertyChanged(
            nameof(CanAddToDestination),
            nameof(HasActiveDestinationEdit)));
    }

    private void UpdatePlaybackFeaturesContext(PlaybackFeaturesEventArgs args)
    {
        PlaybackFeatures = args?.Features;

        _dispatcher.BeginInvoke(() => this.RaisePropertyChanged(
            nameof(CanUseFrameNavigation),
            nameof(CanUseRateDirectionControls)));
    }

    private void UpdateActivePanelContext(PanelChangedEventArgs args)
    {
        // panel is considered a valid source only when it has selection
        HasActiveSourceEdit = HasViewType(args.PanelDescriptor) && args.HasSelection;

        _dispatcher.BeginInvoke(() => this.RaisePropertyChanged(
            nameof(CanAddToDestination),
            nameof(HasActiveSourceEdit)));
    }

    private bool HasViewType(PanelDescriptor panel)
    {
        // A null descriptor is treated as a panel without a view type.
        return panel != null && panel.ViewType != PresentationViewType.None;
    }

    public void Dispose()
    {
        _subscriptions.Dispose();
    }

    private class ContentDescriptor
    {
        public int? ContentId { get; set; }

        public MediaContentType ContentType { get; set; }

        public bool IsMediaSource { get; set; }

        public StreamPlaybackMode PlayerMode { get; set; }

        public bool CanEdit { get; set; }

        public bool CanTrim { get; set; }

        public bool CanSwitchPlayerMode { get; set; }

        public bool IsLivePreview { get; set; }

        public EditType? EditType { get; set; }

        public PanelDescriptor HostPanel { get; set; }

        public bool IsSameContent(IPlaybackContent content)
        {
            // Compares the stored hash code with the candidate's; null content gives null, which
            // differs from any stored id. Two distinct objects with equal hash codes would count
            // as the same content.
            return ContentId == content?.GetHashCode();
        }

        public bool IsHostedBy(PanelDescriptor panel)
        {
            // Relies on PanelDescriptor's Equals, so equality follows that type's own comparison
            // rules.
            return HostPanel.Equals(panel);
        }
    }
}
