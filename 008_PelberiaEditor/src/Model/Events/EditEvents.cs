/*
 * Defines publish/subscribe event classes and their payload types, used to pass edit, pane,
 * tagging, application and text-overlay notifications between editor components. Most event
 * classes are empty subclasses of PubSubEvent, each bound to one argument type, so the class
 * itself identifies the event. Several argument types have private constructors and static factory
 * methods, so their get-only data is set once when they are created. Delegate members such as
 * Apply, OnRefreshCompleted, OnDismiss and PreDeleteCallback hand behaviour to whoever handles the
 * event.
 */
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Playback;
using Pelberia.Editor.Model.TextOverlay;
using Pelberia.Client.Media;
using LanvaLix.Editor;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Pelberia.Editor.Model.Content.Interfaces;
using LanvaLix.Tagging;
using Pelberia.Client.Controls.TextOverlay;

namespace Pelberia.Editor.Model.Events;

/// <summary>
/// Pairs a matching predicate with a change, so a handler can test CanApply on a CustomerEdit and
/// run Apply only when it matches.
/// </summary>
public class EditChangedEventArgs : EventArgs
{
    /// <summary>
    /// The private constructor leaves ChangesFor as the only way to build an instance.
    /// </summary>
    private EditChangedEventArgs()
    {
    }

    public Func<CustomerEdit, bool> CanApply { get; private set; }

    public Action<CustomerEdit> Apply { get; private set; }

    /// <summary>
    /// CanApply compares Id with editID using ordinal string equality. For example,
    /// ChangesFor("e1", a) gives true for an edit with Id "e1" and false for one with Id "E1". The
    /// change action is stored unchanged and may be null.
    /// </summary>
    public static EditChangedEventArgs ChangesFor(string editID, Action<CustomerEdit> changeAction)
    {
        return new EditChangedEventArgs { CanApply = c => c.Id == editID, Apply = changeAction };
    }
}

/// <summary>
/// Both ids can be set only through Create, and they stay fixed afterwards.
/// </summary>
public class ClipDuplicatedEventArgs : EventArgs
{
    private ClipDuplicatedEventArgs()
    {
    }

    public string OldClipEditId { get; private set; }

    public string NewClipEditId { get; private set; }

    public static ClipDuplicatedEventArgs Create(string oldClipEditId, string newClipEditId)
    {
        return new ClipDuplicatedEventArgs
        {
            OldClipEditId = oldClipEditId,
            NewClipEditId = newClipEditId
        };
    }
}

public class TextOverlayDataReceivedEventArgs : EventArgs
{
    private TextOverlayDataReceivedEventArgs()
    {
    }

    /// <summary>
    /// The clip id is fixed when the instance is created.
    /// </summary>
    public string ClipEditId { get; private set; }

    /// <summary>
    /// OverlayData has a public setter, so a handler can replace it after the instance is created.
    /// </summary>
    public string OverlayData { get; set; }

    public static TextOverlayDataReceivedEventArgs Create(string clipEditId, string overlayData)
    {
        return new TextOverlayDataReceivedEventArgs { ClipEditId = clipEditId, OverlayData = overlayData };
    }
}

/// <summary>
/// This type has no constructor arguments, so Content stays null until someone assigns it.
/// </summary>
public class TextOverlaySubtitleUpdatedEventArgs : EventArgs
{
    public IPlaybackContent Content { get; set; }
}

public class ServiceErrorEvent : PubSubEvent<ServiceErrorEventArgs>
{
}

/// <summary>
/// All three members can be set and none is required, so a handler must expect any of them to be
/// null.
/// </summary>
public class ServiceErrorEventArgs : EventArgs
{
    public Exception Exception { get; set; }

    public string Message { get; set; }

    public string Title { get; set; }
}

public static class PresentationViewTypeExtensions
{
    /// <summary>
    /// Each view type maps to a fixed label, and Media maps to "Videos" rather than to its own
    /// name. Any other value, including an undefined cast integer, yields an empty string.
    /// </summary>
    public static string ToTitleString(this PresentationViewType presentationViewType) => presentationViewType switch
    {
        PresentationViewType.Playlist => "Playlist",
        PresentationViewType.Sequencer => "Sequencer",
        PresentationViewType.Timeline => "Timeline",
        PresentationViewType.Matrix => "Matrix",
        PresentationViewType.Media => "Videos",
        _ => string.Empty
    };
}

public class OpenEditEvent : PubSubEvent<OpenEditEventArgs>
{
}

public class OpeningExistingEditEvent : PubSubEvent<OpeningExistingEditEventArgs>
{
}

public class OpenAssetPaneEvent : PubSubEvent<OpenAssetPaneEventArgs>
{
}

public class OpenLearningPaneEvent : PubSubEvent<OpenLearningPaneEventArgs>
{
}

public class OpenMessagesPaneEvent : PubSubEvent<OpenMessagesPaneEventArgs>
{
}

public class OpenDeletedEditsPaneEvent : PubSubEvent<OpenDeletedEditsPaneEventArgs>
{
}

public class OpenImageAnnouncementEvent : PubSubEvent<OpenImageAnnouncementEventArgs>
{
}

public class CloseEditEvent : PubSubEvent<CloseEditEventArgs>
{
}

public class EditFocusRequestEvent : PubSubEvent<EditFocusRequestEventArgs>
{
}

public class EditDeletedEvent : PubSubEvent<EditDeletedEventArgs>
{
}

public class EditReceivedEvent : PubSubEvent<EditReceivedEventArgs>
{
}

public class RemoveEditMediaEvent : PubSubEvent<RemoveEditMediaEventArgs>
{
}

public class RemoveEditMediaConfirmedEvent : PubSubEvent<RemoveEditMediaEventArgs>
{
}

/// <summary>
/// The semicolon body declares the same kind of empty event class as the brace form used elsewhere.
/// </summary>
public class ValidateAppDataFolderEvent : PubSubEvent<ValidateAppDataFolderEventArgs>;

public class OpenTaggingPaneEvent : PubSubEvent<OpenTaggingPaneEventArgs>
{
}

public class CloseTaggingPaneEvent : PubSubEvent<CloseTaggingPaneEventArgs>
{
}

public class TaggingTemplateOpenRequestEvent : PubSubEvent<TaggingTemplateOpenRequestEventArgs>;

public class TaggingTemplateFocusRequestEvent : PubSubEvent<TaggingTemplateFocusRequestEventArgs>;

/// <summary>
/// The payload is a plain bool rather than an EventArgs type.
/// </summary>
public class PlayDiagramAuthorizedEvent : PubSubEvent<bool>
{
}

public class ApplicationLoginEvent : PubSubEvent<EventArgs>
{
}

public class ApplicationLogoutEvent : PubSubEvent<ApplicationLogoutEventArgs>
{
}

public class ApplicationResetEvent : PubSubEvent<EventArgs>
{
}

public class ApplicationIsBusyEvent : PubSubEvent<ApplicationIsBusyEventArgs>
{
}

public class ApplicationPermissionsChangedEvent : PubSubEvent<EventArgs>
{
}

/// <summary>
/// The Obsolete attribute makes every reference raise a build warning, and the warning text points
/// to subscribing through the options object instead.
/// </summary>
[Obsolete("Subscribe via appropriate configuration.Options.Current.WhenAnyValue(x => x.XYZOptions)")]
public class ApplicationOptionsChangedEvent : PubSubEvent<ApplicationOptionsChangedEventArgs>
{
}

public class ApplicationMessageBoxEvent : PubSubEvent<ApplicationMessageBoxEventArgs>
{
}

public class ApplicationNotificationEvent : PubSubEvent<ApplicationNotificationEventArgs>
{
}

public class ApplicationErrorEvent : PubSubEvent<ApplicationErrorEventArgs>
{
}

public class ApplicationClosingEvent : PubSubEvent<EventArgs>
{
}

public class RefreshEditContentsEvent : PubSubEvent<RefreshEditContentsEventArgs>
{
}

public class RefreshEditContentsEventArgs : EventArgs
{
    public System.Action<PanelDescriptor> OnRefreshCompleted { get; }
    public string EditId { get; }

    /// <summary>
    /// Both arguments are optional. A null callback or a null EditId simply leaves that member
    /// null, and handlers have to allow for it.
    /// </summary>
    public RefreshEditContentsEventArgs(Action<PanelDescriptor>? onRefreshCompleted = null, string editId = null)
    {
        OnRefreshCompleted = onRefreshCompleted;
        EditId = editId;
    }
}

public class RefreshAllEvent : PubSubEvent<EventArgs>
{
}

public class ToggleLivePreviewWindowEvent : PubSubEvent<ToggleLivePreviewWindowEventArgs>
{
}

public class ActivatePlayerDialogEvent : PubSubEvent<EventArgs>
{
}

public class SelectSportDialogEvent : PubSubEvent<SelectSportDialogEventArgs>
{
}

public class SelectMainWindowTopRightPanelEvent : PubSubEvent<SelectMainWindowTopRightPanelEventArgs>
{
}

/// <summary>
/// The tab index can be set only in an object initializer, and it is 0 when left out.
/// </summary>
public class OpenOptionsEventArgs : EventArgs
{
    public int SelectedTabIndex { get; init; }
}

/// <summary>
/// Only derived constructors can set Placement and Title. Placement is nullable, so a null value
/// means no placement was given.
/// </summary>
public abstract class OpenPaneEventArgsBase : EventArgs
{
    public PanelPlacement? Placement { get; protected set; }

    public string Title { get; protected set; }
}

public class OpenEditEventArgs : OpenPaneEventArgsBase
{
    /// <summary>
    /// Title is read from editRef.Title here, so a null editRef throws at construction. If
    /// editRef's title changes later, this Title keeps the value it had at that moment. By default
    /// the panel is selected and CacheOnly is false.
    /// </summary>
    public OpenEditEventArgs(
        EditReferenceBase editRef,
        EditFilterReference editFilterRef = null,
        PanelPlacement? placement = default,
        bool selectPanel = true,
        bool cacheOnly = false)
    {
        Placement = placement;
        EditRef = editRef;
        EditFilterRef = editFilterRef;
        Title = editRef.Title;
        SelectPanel = selectPanel;
        CacheOnly = cacheOnly;
    }

    public EditReferenceBase EditRef { get; }

    public EditFilterReference EditFilterRef { get; }

    public bool SelectPanel { get; }

    public bool CacheOnly { get; }
}

public class OpeningExistingEditEventArgs : EventArgs
{
    /// <summary>
    /// Unlike OpenEditEventArgs, Placement here is non-nullable and must always be supplied.
    /// </summary>
    public OpeningExistingEditEventArgs(string editId, PanelPlacement placement, bool cacheOnly)
    {
        EditId = editId;
        Placement = placement;
        CacheOnly = cacheOnly;
    }

    public string EditId { get; }

    public PanelPlacement Placement { get; }

    public bool CacheOnly { get; }
}

public class OpenAssetPaneEventArgs : OpenPaneEventArgsBase
{
    /// <summary>
    /// The title is passed in explicitly instead of being taken from a reference object.
    /// </summary>
    public OpenAssetPaneEventArgs(string assetId, string title, PanelPlacement? placement = default)
    {
        AssetId = assetId;
        Title = title;
        Placement = placement;
    }

    public string AssetId { get; }
}

public class OpenLearningPaneEventArgs : EventArgs
{
    /// <summary>
    /// The asynchronous dismiss callback is null unless it is set in an object initializer.
    /// </summary>
    public Func<Task> OnDismiss { get; init; }
}

public class OpenMessagesPaneEventArgs : EventArgs
{
    public Func<Task> OnDismiss { get; init; }
    public string EditId { get; init; }
    public string ClipId { get; init; }
}

public class OpenDeletedEditsPaneEventArgs : EventArgs
{
    public Func<Task> OnDismiss { get; init; }
}

public class OpenImageAnnouncementEventArgs : EventArgs
{
    /// <summary>
    /// The image name is "announcement.png" unless an object initializer overrides it.
    /// </summary>
    public string ImageName { get; init; } = "announcement.png";
    public Func<Task> OnDismiss { get; init; }
}

public class CloseEditEventArgs : EventArgs
{
    /// <summary>
    /// The three nullable values allow a third state, meaning not specified. Url and PlaylistType
    /// are not set by this constructor: Url stays null and PlaylistType keeps its default enum
    /// value until assigned.
    /// </summary>
    public CloseEditEventArgs(IEnumerable<string> editIds, PanelPlacement? placement, bool? cacheOnly, bool? activated)
    {
        EditIds = editIds;
        Placement = placement;
        CacheOnly = cacheOnly;
        Activated = activated;
    }

    /// <summary>
    /// EditIds has a public setter, so the list of edits to close can be replaced after
    /// construction.
    /// </summary>
    public IEnumerable<string> EditIds { get; set; }

    public PanelPlacement? Placement { get; }

    public string Url { get; set; }

    public PlaylistType PlaylistType { get; set; }

    public bool? CacheOnly { get; }

    public bool? Activated { get; }
}

public class EditDeletedEventArgs : EventArgs
{
    public EditDeletedEventArgs(IEnumerable<string> editIds)
    {
        EditIds = editIds;
    }
    public IEnumerable<string> EditIds { get; }
}

public class EditReceivedEventArgs : EventArgs
{
    public EditReceivedEventArgs(IEnumerable<string> editIds)
    {
        EditIds = editIds;
    }
    public IEnumerable<string> EditIds { get; }
}

/// <summary>
/// Every member is writable, so the publisher and its handlers share one mutable instance. Flags
/// such as IsCancelled and IsHandled can be set by a handler and read afterwards.
/// </summary>
public class RemoveEditMediaEventArgs : EventArgs
{
    public string EditId { get; set; }

    public bool IsCancelled { get; set; }

    /// <summary>
    /// If the event has already been handled, not all editors need to be closed
    /// </summary>
    public bool IsHandled { get; set; }

    public PanelDescriptor Originator { get; set; }

    public IEnumerable<IAssetInfo> Assets { get; set; }

    public IEnumerable<string> ClipIds { get; set; }
    public IEnumerable<string> ClipSyncIds { get; set; }

    public IEnumerable<string> LiveCapturesToCancel { get; set; }

    /// <summary>
    /// PreDeleteCallback is a public field rather than a property, and it is null unless assigned.
    /// </summary>
    public Action<bool> PreDeleteCallback;
}

/// <summary>
/// The expected folder comes from the primary constructor parameter, but it has a setter and can be
/// changed later.
/// </summary>
public class ValidateAppDataFolderEventArgs(string expectedAppDataFolder) : EventArgs
{
    public string ExpectedAppDataFolder { get; set; } = expectedAppDataFolder;
}

public class TaggingTemplateOpenRequestEventArgs : EventArgs
{
    public PanelPlacement Placement { get; }
    public string TemplateId { get; }
    public string TemplateName { get; }

    /// <summary>
    /// When no placement is given, it defaults to PanelPlacement.None.
    /// </summary>
    public TaggingTemplateOpenRequestEventArgs(string templateId, string templateName, PanelPlacement placement = PanelPlacement.None)
    {
        TemplateId = templateId;
        TemplateName = templateName;
        Placement = placement;
    }
}

public class TaggingTemplateFocusRequestEventArgs(string templateId) : EventArgs
{
    public string TemplateId { get; } = templateId;
}


/// <summary>
/// The two constructors fill different members, so handlers must cope with either shape of request.
/// </summary>
public class EditFocusRequestEventArgs : EventArgs
{
    /// <summary>
    /// Information needed to verify if the requested editor is already in CacheOnly mode or not.
    /// </summary>
    public EditActiveReference EditRef { get; }

    public string EditId { get; }

    public PanelPlacement Placement { get; }

    public EditFilterReference EditFilterRef { get; }

    public bool Autoplay { get; }

    /// <summary>
    /// This constructor leaves EditRef and EditFilterRef null and Autoplay false.
    /// </summary>
    public EditFocusRequestEventArgs(string editId, PanelPlacement placement)
    {
        EditId = editId;
        Placement = placement;
    }
    
    /// <summary>
    /// This constructor leaves EditId null, so the identity of the edit comes only from editRef.
    /// </summary>
    public EditFocusRequestEventArgs(EditActiveReference editRef, PanelPlacement placement, EditFilterReference editFilterRef, bool autoplay)
    {
        EditRef = editRef;
        Placement = placement;
        EditFilterRef = editFilterRef;
        Autoplay = autoplay;
    }
}

/// <summary>
/// Every primary constructor parameter is optional. The defaults are null content and host, Clip
/// playback mode, the None action, a null template name and PanelPlacement.None.
/// </summary>
public class OpenTaggingPaneEventArgs(IPlaybackContent currentContent = null, PanelDescriptor currentPanelHost = null,
    StreamPlaybackMode streamPlaybackMode = StreamPlaybackMode.Clip,
    OpenTaggingPaneEventArgs.ExecuteWhenOpenedEnum executeWhenOpened = OpenTaggingPaneEventArgs.ExecuteWhenOpenedEnum.None,
    string templateName = null, PanelPlacement placement = PanelPlacement.None) : EventArgs
{
    public enum ExecuteWhenOpenedEnum
    {
        None,
        CreateNew,
        ImportFromServer,
        DoNothing
    }

    /// <summary>
    /// The constructor fixes the action to ImportFromServer. The object initializer then sets the
    /// template id, which is allowed here because the private setter is inside the class, and
    /// overrides the null template name and the None placement left by the constructor.
    /// </summary>
    public static OpenTaggingPaneEventArgs ImportFromServerById(string templateId, string templateName, PanelPlacement placement,
        IPlaybackContent currentContent, PanelDescriptor currentPanelHost, StreamPlaybackMode streamPlaybackMode) =>
        new(currentContent, currentPanelHost, streamPlaybackMode, ExecuteWhenOpenedEnum.ImportFromServer)
        {
            TemplateIdToLoadFromServer = templateId,
            TemplateName = templateName,
            Placement = placement
        };

    public StreamPlaybackMode StreamPlaybackMode { get; } = streamPlaybackMode;

    public PanelDescriptor CurrentPanelHost { get; } = currentPanelHost;
    public IPlaybackContent CurrentContent { get; } = currentContent;

    /// <summary>
    /// Only the ImportFromServerById factory can set this value, so it is null on every instance
    /// built through the constructor.
    /// </summary>
    public string TemplateIdToLoadFromServer { get; private set; }
    public PanelPlacement Placement { get; set; } = placement;
    public ExecuteWhenOpenedEnum ExecuteWhenOpened { get; } = executeWhenOpened;
    public string TemplateName { get; set; } = templateName;
}

public class CloseTaggingPaneEventArgs(IEnumerable<string> templateIds) : EventArgs
{
    public IEnumerable<string> TemplateIds { get; } = templateIds;
}
