/*
 * Turns editor requests into stored edits, clips and follow-up events. The constructor subscribes
 * handlers to the event manager, and each runs on a background thread. Resolve picks a
 * ResolveSpecific overload from the runtime type of an edit reference. That overload loads an
 * existing edit, builds an unsaved one, builds and saves a new one through DataAggregator (raising
 * NewEditCreatedEvent), or turns a team-site playlist into clips. Results travel as a pair of an
 * edit state and its clip states. Several flows end by raising OpenEditEvent instead of returning
 * data, long flows run inside BusyDispatcher.Run, and network-only paths call EnsureOnline first.
 */
using System.Security.Authentication;
using Pelberia.Client.Media.Primitives;
using System.Collections.Concurrent;
using System.Collections.Immutable;
using Polly;
using Pelberia.Data;
using Pelberia.Data.Commands;
using Pelberia.Data.Queries;
using Pelberia.Editor.Data;
using Pelberia.Editor.Data.Model;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Interfaces;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Services.Sports;
using LanvaLix;
using LanvaLix.Assets;
using LanvaLix.Editor;
using LanvaLix.Sport;
using LanvaLix.Tagging;
using MediaSourceEx = Pelberia.Editor.Data.MediaSourceEx;
using Pelberia.Client.Security;
using Pelberia.SourceManager.VMS.Services;
using WebQuery=Pelberia.Editor.Model.Constants.WebQuery;
using System.Net.Http;
using Serilog;
using System.Runtime.CompilerServices;
using System.Net;
using Pelberia.Client.Media;
using Pelberia.Client.Media.Sync;
using Pelberia.Data.Utils;
using Pelberia.Data.Web;
using Pelberia.Editor.Services.Content.Interfaces;
using Pelberia.Client.Security.Authentication;
using Pelberia.Vid.Sdk.Model;
using Pelberia.Client.Media.Core;
using IAppConfigurationService=Pelberia.Editor.Services.Interfaces.IAppConfigurationService;

namespace Pelberia.Editor.Services.Content;

using Logger = Pelberia.Data.Logger;

/// <summary>
/// Most collaborators are protected so subclasses can use them, and the virtual handlers near the
/// end are where a subclass adds its own behavior.
/// </summary>
public class ContentManagementService : DataServiceBase, IContentManagementService
{
    /// <summary>
    /// Supplies the playback position and durations that CreateContentRowHandler treats as
    /// milliseconds when it builds timings.
    /// </summary>
    protected readonly IMediaPlayerStateProvider _playbackState;
    protected readonly IAppConfigurationService _appConfigService;
    /// <summary>
    /// Runs long operations under a label string; DoShareEditInEditor also calls End on it directly
    /// before showing a dialog.
    /// </summary>
    protected readonly BusyDispatcher _busy;
    protected readonly IUserContext _user;
    /// <summary>
    /// Shows dialogs: ShowUrl, ShowMessage (which returns the index of the clicked button) and
    /// SelectShareWith.
    /// </summary>
    protected readonly IContentManagementUserInteraction _userInteraction;
    /// <summary>
    /// Decides which edits have assets to convert or upload, and starts those uploads after
    /// sharing.
    /// </summary>
    private readonly IEditMediaUploader _editMediaUploader;
    protected readonly IContentImportService _contentImport;
    protected readonly IMvvmManager _mvvmManager;
    protected readonly IDispatcher _dispatcher;
    private readonly ISportsContentAdapterFactory _sportsContentAdapterFactory;
    private readonly ISelectedFolderService _selectedFolderService;
    protected readonly IOptionsProvider _options;
    protected readonly IUserConfigurationService _configuration;
    protected readonly IStorageLocator _storageLocator;
    protected readonly IAccessTokenRefresher _accessTokenRefresher;
    /// <summary>
    /// Checked by EnsureOnline before the playlist and live-game paths touch the network.
    /// </summary>
    protected readonly IOnline _online;
    /// <summary>
    /// Copies the local capture events, segments and bookmarks that belong to cloned clips or
    /// duplicated edits.
    /// </summary>
    private readonly IEditRelatedDataHelper _editRelatedDataHelper;

    /// <summary>
    /// Used as the exception message when EnsureOnline finds no connection.
    /// </summary>
    private readonly string OfflineAccessMessage = "Edit cannot be loaded because Editor failed to establish connectivity.";
    private readonly string FakeEditTitleSuffix = " (fake)";


    public ContentManagementService(
        IEventManager eventsManager,
        IMediaPlayerStateProvider playbackState,
        BusyDispatcher busy,
        IContentManagementUserInteraction userInteraction,
        IEditMediaUploader editMediaUploader,
        IDataProvider dataProvider,
        IDataAggregator dataAggregator,
        IUserContext user,
        IAccessTokenRefresher accessTokenRefresher,
        IAppConfigurationService appConfigService,
        IContentImportService contentImport,
        IMvvmManager mvvmManager,
        IOptionsProvider options,
        IUserConfigurationService configuration,
        IStorageLocator storageLocator,
        IDispatcher dispatcher,
        ISportsContentAdapterFactory sportsContentAdapterFactory,
        ISelectedFolderService selectedFolderService,
        IOnline online,
        IEditRelatedDataHelper editRelatedDataHelper
    )
        : base(eventsManager, dataProvider, dataAggregator)
    {
        _playbackState = playbackState;
        _appConfigService = appConfigService;
        _busy = busy;
        _user = user;
        _accessTokenRefresher = accessTokenRefresher;
        _userInteraction = userInteraction;
        _editMediaUploader = editMediaUploader;
        _contentImport = contentImport;
        _mvvmManager = mvvmManager;
        _dispatcher = dispatcher;
        _sportsContentAdapterFactory = sportsContentAdapterFactory;
        _selectedFolderService = selectedFolderService;
        _options = options;
        _configuration = configuration;
        _storageLocator = storageLocator;
        // This is the only dependency checked for null; a missing online service fails at
        // construction instead of on the first online-only call.
        _online = online ?? throw new ArgumentNullException(nameof(online));
        _editRelatedDataHelper = editRelatedDataHelper;

        // Every subscription is tied to Disposables from the base class, so it ends when those are
        // disposed. BackgroundThread means handlers do not run on the publishing thread.
        EventsManager.GetEvent<CreateNewEditEvent>()
            .SubscribeAsync(CreateNewEditHandler, ThreadOption.BackgroundThread)
            .DisposeWith(Disposables);

        EventsManager.GetEvent<CreateContentRowRequestEvent>()
            .SubscribeAsync(CreateContentRowHandler, ThreadOption.BackgroundThread)
            .DisposeWith(Disposables);

        EventsManager.GetEvent<CopyContentRowsRequestEvent>()
            .SubscribeAsync(CopyContentRowsHandler, ThreadOption.BackgroundThread)
            .DisposeWith(Disposables);

        EventsManager.GetEvent<AppendContentRowsToSequencerRowRequestEvent>()
            .SubscribeAsync(AppendContentRowsToSequencerRowRequestHandler, ThreadOption.BackgroundThread)
            .DisposeWith(Disposables);

        EventsManager.GetEvent<ShareContentEvent>()
            .SubscribeAsync(ShareContentHandler, ThreadOption.BackgroundThread)
            .DisposeWith(Disposables);

        EventsManager.GetEvent<AppendMediaToEditEvent>()
            .SubscribeAsync(AppendMediaToEditHandler, ThreadOption.BackgroundThread)
            .DisposeWith(Disposables);

        EventsManager.GetEvent<DuplicateEditsEvent>()
            .SubscribeAsync(DuplicateEditEventHandler, ThreadOption.BackgroundThread)
            .DisposeWith(Disposables);


        // Uses Subscribe instead of SubscribeAsync because ExportEditEventHandler returns void.
        EventsManager.GetEvent<ExportEditEvent>()
            .Subscribe(ExportEditEventHandler, ThreadOption.BackgroundThread)
            .DisposeWith(Disposables);

        EventsManager.GetEvent<BrowseAndImportEditEvent>()
            .SubscribeAsync(BrowseAndImportEditEventHandler, ThreadOption.BackgroundThread)
            .DisposeWith(Disposables);

        EventsManager.GetEvent<BrowseAndImportEditXmlEvent>()
            .SubscribeAsync(BrowseAndImportEditXmlEventHandler, ThreadOption.BackgroundThread)
            .DisposeWith(Disposables);

        EventsManager.GetEvent<ImportEditEvent>()
            .SubscribeAsync(ImportEditEventHandler, ThreadOption.BackgroundThread)
            .DisposeWith(Disposables);

        EventsManager.GetEvent<BrowseAndImportTaggingTemplateEvent>()
            .SubscribeAsync(BrowseAndImportTaggingTemplateEventHandler, ThreadOption.BackgroundThread)
            .DisposeWith(Disposables);

        EventsManager.GetEvent<ImportTaggingTemplateEvent>()
            .SubscribeAsync(ImportTaggingTemplateEventHandler, ThreadOption.BackgroundThread)
            .DisposeWith(Disposables);

        EventsManager.GetEvent<OpenOrFocusEditEvent>()
            .SubscribeAsync(OpenOrFocusEditHandler, ThreadOption.BackgroundThread)
            .DisposeWith(Disposables);
    }

    /// <summary>
    /// An invite id takes precedence over an edit id. If the request carries neither, nothing is
    /// opened.
    /// </summary>
    public async Task ProcessWebRequest(IWebQueryProvider webRequest)
    {
        if (!string.IsNullOrEmpty(webRequest.InviteId))
        {
            // Resolution looks up the invitation clips and returns null when the invite has none.
            // In that case the request ends silently.
            var resolvedEdit = await ResolveSpecific(
                new EditInviteReference
                {
                    InviteId = webRequest.InviteId,
                    PlaylistType = new PlaylistType(false, true),
                    Title = "Edit from Invite"
                });
            if (resolvedEdit == null) return;
            // ImmediateRecording is always set, and DurationalRecording is added only for Duration
            // edits. For example, a Duration edit gets ImmediateRecording | DurationalRecording,
            // while a Custom edit gets ImmediateRecording alone. The invite path is never marked
            // read-only.
            var playlistType = new SportSpecificPlaylistType("570aaedc46c5d11de0f8c0bc", false, false, false, PlaylistOpeningModes.ImmediateRecording | (resolvedEdit.Item1.Data.EditType == EditType.Duration ? PlaylistOpeningModes.DurationalRecording : 0));
            // Closes the left panel before the invited edit is opened.
            EventsManager.Raise<PanelOperationEvent, PanelOperationEventArgs>(new PanelOperationEventArgs
            {
                Placement = PanelPlacement.Left,
                Type = PanelOperationEventArgs.ActionType.Close
            });
            // The invitation clips go into the reference, so the opened edit shows exactly those
            // clips.
            var reference = new EditActiveReference
            {
                Title = resolvedEdit.Item1.Data.Title,
                Clips = resolvedEdit.Item2,
                Edit = resolvedEdit.Item1,
                PlaylistType = playlistType
            };
            EventsManager.Raise<OpenEditEvent, OpenEditEventArgs>(new OpenEditEventArgs(reference, null, null, true, false));
        }  
        else if (!string.IsNullOrEmpty(webRequest.EditId))
        {
            var editState = await DataProvider.Edits.Get(webRequest.EditId);
            // Read-only is decided by how the edit is shared with the current user, and it is
            // passed into the playlist type.
            var readOnly = editState.IsSharedAsReadOnlyFor(_user.Current.UserId);
            var playlistType = new SportSpecificPlaylistType("570aaedc46c5d11de0f8c0bc", readOnly, false, false, PlaylistOpeningModes.ImmediateRecording | (editState.Data.EditType == EditType.Duration ? PlaylistOpeningModes.DurationalRecording : 0));

            var reference = new EditActiveReference
            {
                Title = editState.Data.Title,
                Edit = editState,
                PlaylistType = playlistType
            };
            // A clip filter is built only when the request also names a clip; otherwise the whole
            // edit opens unfiltered.
            var filter = !string.IsNullOrEmpty(webRequest.ClipId)
                ? new EditFilterReference(webRequest.EditId, webRequest.ClipId)
                : null;
            EventsManager.Raise<OpenEditEvent, OpenEditEventArgs>(new OpenEditEventArgs(reference, filter, null, true, false));
        }
    }

    /// <summary>
    /// Dispatches on the runtime type of the reference. The first matching case wins, and a null
    /// reference matches no type pattern, so it reaches the default case and throws
    /// NotSupportedException.
    /// </summary>
    public async Task<Tuple<CustomerEditState, IEnumerable<CustomerClipState>>> Resolve(EditReferenceBase editRef)
    {
        Task<Tuple<CustomerEditState, IEnumerable<CustomerClipState>>> resolveTask;

        switch (editRef)
        {
            case EditInviteReference editInviteReference:
                resolveTask = ResolveSpecific(editInviteReference);
                break;
            case TeamSitePlaylistReference teamSitePlaylistReference:
                resolveTask = ResolveSpecific(teamSitePlaylistReference);
                break;
            case EditNetworkReference networkRef:
                resolveTask = ResolveSpecific(networkRef);
                break;
            case EditImportReference editImportReference:
                resolveTask = ResolveSpecific(editImportReference);
                break;
            case EditActiveReference customReference:
                resolveTask = ResolveSpecific(customReference);
                break;
            case TeamSourceEditReference teamSourceEditRef:
                resolveTask = ResolveSpecific(teamSourceEditRef);
                break;
            case CustomEditReference customEditRef:
                resolveTask = ResolveSpecific(customEditRef);
                break;
            case MatrixEditReference matrixEditRef:
                resolveTask = ResolveSpecific(matrixEditRef);
                break;
            case EditAppendAssetReference appendAssetRef:
                resolveTask = ResolveSpecific(appendAssetRef);
                break;
            case EditOpenLiveGameReference liveGameRef:
                resolveTask = ResolveSpecific(liveGameRef);
                break;
            case CompositeMatrixEditReference compositeMatrixRef:
                resolveTask = ResolveSpecific(compositeMatrixRef);
                break;
            default:
                throw new NotSupportedException($"Cannot resolve edit by specification {editRef}");
        }

        // Failures that surface while awaiting the chosen overload are logged with the reference
        // and rethrown with their original stack.
        try
        {
            return await resolveTask;
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Failed to resolve {@Edit}", editRef);
            throw;
        }
    }

    /// <summary>
    /// Same flow as the CustomEditReference overload except for the edit type; a null reference
    /// yields a null result.
    /// </summary>
    private async Task<Tuple<CustomerEditState, IEnumerable<CustomerClipState>>> ResolveSpecific(TeamSourceEditReference editRef)
    {
        if (editRef == null) return null;

        return await ResolveEdit(
            editRef.Title,
            editRef.SportId,
            editRef.AssetIds, 
            EditType.TeamSourceEdit
        );
    }

    private async Task<Tuple<CustomerEditState, IEnumerable<CustomerClipState>>> ResolveSpecific(CustomEditReference editRef)
    {
        if (editRef == null) return null;

        return await ResolveEdit(
            editRef.Title,
            editRef.SportId,
            editRef.AssetIds, 
            EditType.Custom
        );
    }

    /// <summary>
    /// Builds a new edit with one stream media source per asset id and empty segment and bookmark
    /// lists, then saves it. assetId must not be null because Select runs over it. The created
    /// event carries the first asset id, which is null for an empty array.
    /// </summary>
    private async Task<Tuple<CustomerEditState, IEnumerable<CustomerClipState>>> ResolveEdit(string title, string sportId, string[] assetId, EditType editType)
    {
        var newEdit = new CustomerEdit
        {
            EditType = editType,
            Title = title,
            Sport = new DocumentRef { Id = sportId },
            User = _user.Current.ToRefModel(),
            MediaSources = new List<MediaSource>(assetId.Select(id => (MediaSource)new StreamMediaSource(new HyperAssetLookup()
            {
                AssetID = id
            }))),
            Segments = new List<Segment>(),
            Bookmarks = new List<Bookmark>()
        };
        var edit = new CustomerEditState(newEdit);
        await CreateEdit(edit);

        EventsManager.Raise<NewEditCreatedEvent, EditPanelDataEventArgs>(
            new EditPanelDataEventArgs(edit.Data.EditType.Value)
            {
                EditId = edit.Data.Id,
                AssetId = assetId.FirstOrDefault()
            }
        );

        // The caller gets the result of Clone(false), and the clip list is null.
        return new Tuple<CustomerEditState, IEnumerable<CustomerClipState>>((CustomerEditState)edit.Clone(false), null);
    }

    private async Task CreateEdit(CustomerEditState editState)
    {
        // ConfigureAwait(false) means the continuation does not need the captured context.
        await DataAggregator.Edits.Create(editState)
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Gathers the clips of every referenced edit, one edit at a time, into one unsaved transient
    /// edit. For example, edits with 3 and 4 clips give ClipCount 7. The user's default sport is
    /// used instead of each source edit's sport.
    /// </summary>
    private async Task<Tuple<CustomerEditState, IEnumerable<CustomerClipState>>> ResolveSpecific(CompositeMatrixEditReference compositeMatrixRef)
    {
        if (compositeMatrixRef == null) return null;

        var clips = new List<CustomerClipState>();
        foreach (var compositeMatrixRefEdit in compositeMatrixRef.Edits)
        {
            clips.AddRange(await DataProvider.Clips.GetClips(compositeMatrixRefEdit.Data.Id));
        }

        return new Tuple<CustomerEditState, IEnumerable<CustomerClipState>>(
            new TransientCustomerEditState(new CustomerEdit
            {
                Title = compositeMatrixRef.Title,
                ClipCount = clips.Count,
                EditType = compositeMatrixRef.EditType,
                Sport = new DocumentRef(_user.Current.DefaultSport.Id),
                User = _user.Current.ToRefModel(),
                Extended = new Dictionary<string, object>()
            }), clips);
    }

    /// <summary>
    /// Synchronous; the result is wrapped with Task.FromResult. Nothing is saved here.
    /// </summary>
    private Task<Tuple<CustomerEditState, IEnumerable<CustomerClipState>>> ResolveSpecific(MatrixEditReference editRef)
    {
        if (editRef == null) return Task.FromResult<Tuple<CustomerEditState, IEnumerable<CustomerClipState>>>(null);

        var customerEdit = new CustomerEdit
        {
            Title = editRef.Title,
            ClipCount = editRef.Clips.Count,
            EditType = EditType.Custom,
            Sport = new DocumentRef(_user.Current.DefaultSport.Id),
            User = _user.Current.ToRefModel(),
            Extended = new Dictionary<string, object>(),
            Segments = new List<Segment>()
        };

        // Renumbers the supplied clips in place, starting at 1 in enumeration order. For example,
        // three clips get Order 1, 2 and 3, whatever their previous orders were.
        var order = 1;
        foreach (var clip in editRef.Clips)
        {
            clip.Data.CustomerClip.Order = order++;
        }

        return Task.FromResult<Tuple<CustomerEditState, IEnumerable<CustomerClipState>>>(new Tuple<CustomerEditState, IEnumerable<CustomerClipState>>(new CustomerEditState(customerEdit), editRef.Clips));
    }

    private async Task<Tuple<CustomerEditState, IEnumerable<CustomerClipState>>> ResolveSpecific(TeamSitePlaylistReference editRef)
    {
        if (editRef == null) return null;
        // Fails fast with NotSupportedInOfflineModeException before any retry waiting starts.
        EnsureOnline("OpenPlaylist");

        // Handles HttpRequestException or WebException, including when they are inner exceptions.
        // It retries four times after waits of 5, 10, 10 and 10 seconds, so there are at most five
        // attempts and about 35 seconds of waiting.
        var retryPolicy = Policy
            .HandleInner<HttpRequestException>().OrInner<WebException>()
            .WaitAndRetryAsync(new[]
            {
                TimeSpan.FromSeconds(5),
                TimeSpan.FromSeconds(10),
                TimeSpan.FromSeconds(10),
                TimeSpan.FromSeconds(10),
            });

        // ExecuteAndCaptureAsync reports the outcome instead of throwing, so the failure can be
        // examined below.
        var post = await retryPolicy.ExecuteAndCaptureAsync(
            async () => await DataProvider.Common.GetPlaylist(editRef.PlaylistId)
        );

        if (post.Outcome == OutcomeType.Failure)
        {
            Log.Warning(post.FinalException, "Could not get the playlist: {playlistId} {@result}", editRef.PlaylistId, post);
            // A 404, found either on StatusCode or in the exception's Data under "StatusCode",
            // becomes a playlist-not-available exception. Any other final exception is rethrown as
            // is.
            if(post.FinalException is HttpRequestException httpException && (httpException.StatusCode == HttpStatusCode.NotFound || httpException.Data["StatusCode"] is HttpStatusCode.NotFound)) throw new Pelberia.Editor.ViewModel.Panels.TeamSitePlaylistNotAvailableException("This playlist is no longer available on the team site.");
            throw post.FinalException;
        }

        var playlist = post.Result; 
        var playlistHandler = new LiveDataPlaylistAdapter();
        // Converts the playlist into editor clips for the current user; ToArray fixes the sequence
        // before it is changed below.
        var clips = playlistHandler.HandlePlaylist(playlist, _user.Current).ToArray();

        // Uses the TeamSiteReferenceBase overload, which only builds the edit in memory; it is not
        // saved here.
        var edit = CreateEdit(editRef);

        // Must run before the clips are wrapped, because it may add HyperAssets to their Broadcast
        // angles and media sources to the edit.
        AddMediaSourcesFromBroadcastAngle(edit, clips);
        edit.ClipCount = clips.Count();
        // Points every clip at the new edit's id; ToArray forces Tap to run now.
        clips = clips.Tap(c => c.CustomerClip.Edit = new DocumentRef(edit.Id)).ToArray();

        return new Tuple<CustomerEditState, IEnumerable<CustomerClipState>>(new CustomerEditState(edit), clips.Select(c => new CustomerClipState(c)));
    }

    /// <summary>
    /// Does nothing for Custom edits. Otherwise every clip must end up with a HyperAsset on its
    /// Broadcast angle for the edit to be flagged as an HLS synergy edit.
    /// </summary>
    private static void AddMediaSourcesFromBroadcastAngle(CustomerEdit edit, EditorClip[] clips)
    {
        if (edit.EditType == EditType.Custom) return;
        foreach (var clip in clips)
        {
            var clipsAngle = clip.Angles.FirstOrDefault(angle => angle.Angle.Name == "Clips");
            var broadcastAngle = clip.Angles.FirstOrDefault(angle => angle.Angle.Name == "Broadcast");
            // A missing HyperAsset is built from a copy of the Clips angle's first HyperAsset,
            // timed with the Broadcast angle's MediaFile timing.
            if (broadcastAngle == null || !broadcastAngle.VideoSources.OfType<HyperAsset>().Any()) // not a "send to editor" clip, has no defined angle/source
            {
                var hyperAsset = clipsAngle?.VideoSources.OfType<HyperAsset>().FirstOrDefault()?.CloneJson();
                var mediaFile = broadcastAngle?.VideoSources.OfType<MediaFile>().FirstOrDefault()?.CloneJson();

                // The copy needs a Clips HyperAsset, a Broadcast angle, and a Broadcast MediaFile
                // whose Game is 0. If any is missing, the flag is set false and the whole method
                // returns. Clips handled before that point keep any HyperAsset already added to
                // them.
                if (hyperAsset == null || broadcastAngle == null || mediaFile == null || mediaFile.Game != 0)
                {
                    edit.SetIsHlsSynergyEdit(false);
                    return;
                }

                hyperAsset.EventTimings = new List<EventTiming> { mediaFile.EventTiming };
                broadcastAngle.VideoSources.Add(hyperAsset);
            }
        }

        // Reached only when every clip has, or has been given, a Broadcast HyperAsset.
        edit.SetIsHlsSynergyEdit(true);

        // Each Broadcast HyperAsset is keyed by asset id and its first timing's start and end, and
        // Distinct lets clips sharing a key add a single media source. For example, start 60 s and
        // end 90 s give SegmentStartTime 60000 and Duration 30000. Both times must have values, or
        // .Value throws.
        clips.SelectMany<EditorClip, HyperAsset>(c =>
            {
                var broadcastAngle = c.Angles.FirstOrDefault(a => a.Angle.Name == "Broadcast");
                return broadcastAngle?.VideoSources.OfType<HyperAsset>();
            }).Select(vs => (vs.Asset.AssetId, vs.EventTimings[0].StartTime, vs.EventTimings[0].EndTime)).Distinct()
            .Select((segment) =>
            {
                var asset = new StreamMediaSource(new HyperAssetLookup { AssetID = segment.AssetId })
                {
                    Mp4SegmentSettings = new Mp4SegmentSettings
                    {
                        SegmentStartTime = (ulong)segment.StartTime!.Value.TotalMilliseconds,
                        Duration = (uint)(segment.EndTime!.Value.TotalMilliseconds - segment.StartTime!.Value.TotalMilliseconds),
                        SequenceStartTime = 0
                    }
                };
                return asset;
            }).ForEach(asset =>
            {
                edit.MediaSources.Add(asset);
            });
       
    }

    /// <summary>
    /// For each source angle that has a same-named target angle and a HyperAsset, copies that first
    /// HyperAsset's Asset onto every HyperAsset in the target angle. Angles without a match or
    /// without a HyperAsset are skipped.
    /// </summary>
    private void MergeAngles(EditorClip sourceClip, EditorClip targetClip)
    {
        foreach (var sourceAngle in sourceClip.Angles)
        {
            var targetAngle = targetClip.Angles.FirstOrDefault(a => a.Angle.Name == sourceAngle.Angle.Name);
            if (targetAngle == null) continue;

            var sourceVideoSource = sourceAngle.VideoSources.OfType<HyperAsset>().FirstOrDefault();
            if (sourceVideoSource == null) continue;

            foreach (var targetVideoSource in targetAngle.VideoSources.OfType<HyperAsset>())
            {
                targetVideoSource.Asset = sourceVideoSource.Asset;
            }
        }
    }

    /// <summary>
    /// A clip without event data, or without a "descriptionData" entry, is valid.
    /// </summary>
    private bool ValidateEditorClip(EditorClip clip)
    {
        if (clip?.CustomerClip?.EventData == null)
        {
            return true;
        }

        if (clip.CustomerClip.EventData.TryGetValue("descriptionData", out var descriptionsString))
        {
            // The entry is split on commas, empty parts are dropped, and each id is trimmed. For
            // example, "12, 249" gives ["12","249"], which fails the check below.
            var descriptions = descriptionsString.ToString().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(id => id.Trim()).ToArray();
            return !descriptions.Contains("249") && !descriptions.Contains("251");
        }

        return true;
    }

    /// <summary>
    /// Loads the edit as stored; the clip list is null.
    /// </summary>
    private async Task<Tuple<CustomerEditState, IEnumerable<CustomerClipState>>> ResolveSpecific(EditNetworkReference editRef)
    {
        if (editRef == null) return null;

        var edit = await DataProvider.Edits.Get(editRef.EditId);

        var editState = new Tuple<CustomerEditState, IEnumerable<CustomerClipState>>(edit, null);
        return editState;
    }

    private async Task<Tuple<CustomerEditState, IEnumerable<CustomerClipState>>> ResolveSpecific(EditAppendAssetReference editRef)
    {
        if (editRef == null) return null;

        // Appends the asset, which saves only when the asset is new. An empty EditId gives a null
        // edit inside the tuple.
        var edit = await AppendMediaToEdit(editRef.EditId, editRef.AssetId);
        
        var editState = new Tuple<CustomerEditState, IEnumerable<CustomerClipState>>(edit, null);
        return editState;
    }

    private async Task<Tuple<CustomerEditState, IEnumerable<CustomerClipState>>> ResolveSpecific(EditInviteReference editRef)
    {
        if (editRef == null) return null;
        var playlist = await DataProvider.Clips.GetInvitationClips(editRef.InviteId);

        if (playlist != null && playlist.Any())
        {
            // The edit is found through the first invitation clip's Edit reference.
            var editId = playlist.First().Data.CustomerClip.Edit.Id;
            return new Tuple<CustomerEditState, IEnumerable<CustomerClipState>>(
                await DataProvider.Edits.Get(editId),
                playlist);
        }

        return null;    
    }

    private async Task<Tuple<CustomerEditState, IEnumerable<CustomerClipState>>> ResolveSpecific(EditActiveReference editRef)
    {
        if (editRef == null) return null;

        CustomerEditState editState;
        // ForceRefreshEdit reloads the edit from storage. Otherwise the supplied state is cloned
        // with Clone(false). Clips are passed through unchanged in both cases.
        if (editRef.ForceRefreshEdit)
        {
            editState = await DataProvider.Edits.Get(editRef.Edit.Data.Id);
        }
        else
        {
            editState = (CustomerEditState)editRef.Edit.Clone(false);
        }

        var clips = editRef.Clips;
        return new Tuple<CustomerEditState, IEnumerable<CustomerClipState>>(editState, clips);
    }

    private async Task<Tuple<CustomerEditState, IEnumerable<CustomerClipState>>> ResolveSpecific(EditImportReference editRef)
    {
        if (editRef == null) return null;

        var customerEdit = editRef.Edit;

        var clips = editRef.Clips;
        // The media import finishes before the given edit and clips are returned; neither is
        // changed here.
        await _contentImport.ImportMedia(editRef.ImportFilePath).ConfigureAwait(false);

        return new Tuple<CustomerEditState, IEnumerable<CustomerClipState>>(customerEdit, clips);
    }

    private async Task<Tuple<CustomerEditState, IEnumerable<CustomerClipState>>> ResolveSpecific(EditOpenLiveGameReference editRef)
    {
        const string operation = "OpenLiveGame";
        // The const sits before the null check only for scoping; a null reference still returns
        // null before going online.
        if (editRef == null) return null;

        EnsureOnline(operation);
        var game = await DataProvider.Common.GetGame(editRef.GameId);

        // A missing game raises a user-facing error event and returns null instead of throwing.
        if (game == null)
        {
            EventsManager.Raise<ServiceErrorEvent, ServiceErrorEventArgs>(new ServiceErrorEventArgs()
            {
                Title = "Failed to Load Edit",
                Message = "Requested data was not available. Please contact Pelberia Support."
            });
            return null;
        }

        var newEdit =
            new CustomerEdit()
            {
                Title = editRef.Title,
                Sport = new DocumentRef(_user.Current.DefaultSport.Id),
                EditType = EditType.TeamSourceEdit,
                User = _user.Current.ToRefModel(),
                Extended = new Dictionary<string, object>(),
                MediaSources = new List<MediaSource>()
            };

        var editState = new CustomerEditState(newEdit);
        // Marks the state as a live game and stores the game's Iid and Id, plus whether the game
        // is fake, before saving.
        editState.SetIsLiveGame(true);
        editState.SetGameIid(game.Iid);
        editState.SetGameId(game.Id);
        editState.SetIsFakeP1Game(editRef.IsFakeP1Game);


        // Only the part before the first ';' is used as the asset id; for example, "a1;b2" gives
        // "a1". Each source is wrapped again by the constructor that takes a MediaSource. The
        // sources are added before CreateEdit, so they are saved with the edit.
        var assets = await DataProvider.Common.GetAssetsForGame(game.Iid).ConfigureAwait(false);
        assets.Select(asset => new StreamMediaSource(new HyperAssetLookup() { AssetID = asset.Split(';').FirstOrDefault() })).
            ForEach(asset => newEdit.MediaSources.Add(new StreamMediaSource((MediaSource)asset)));

        await CreateEdit(editState);

        EventsManager.Raise<NewEditCreatedEvent, EditPanelDataEventArgs>(
            new EditPanelDataEventArgs(newEdit.EditType.Value)
            {
                EditId = newEdit.Id
            }
        );


        // Returns a new state around the same saved CustomerEdit with an empty, not null, clip
        // list.
        return new Tuple<CustomerEditState, IEnumerable<CustomerClipState>>(new CustomerEditState(newEdit), new List<CustomerClipState>());
    }


    /// <summary>
    /// Collects distinct non-null events using GenericDataModelComparer. With no events the input
    /// is returned as is.
    /// </summary>
    public async Task<IEnumerable<CustomerClipState>> AppendEventTags(IEnumerable<CustomerClipState> clips)
    {
        var events = clips.Select(c => c.Data.CustomerClip.Event).Where(e => e != null).Distinct(GenericDataModelComparer.Instance).ToArray();
        if (!events.Any()) return clips;

        IEnumerable<EventTag> eventTags = null;
        // The id lookup runs only when every event has an id. The Iid lookup runs when any event
        // has a nonzero Iid, and its result replaces the id lookup's result.
        if (events.All(e => !string.IsNullOrEmpty(e.Id)))
        {
            eventTags = await DataProvider.EventTags.Get(events);
        }
        if (events.Any(e => e.Iid != 0))
        {
            eventTags = await DataProvider.EventTags.Get(events.Select(e => e.Iid).ToArray());
        }

        if (eventTags == null || !eventTags.Any()) return clips;

        // Each clip that has an event gets its Tags replaced by the tags for that event. Clips
        // without an event keep their tags, and the returned list holds the same clip objects.
        var targetList = clips.ToList();
        foreach (var clip in targetList)
        {
            if (clip.Data.CustomerClip.Event == null) continue;
            clip.Data.Tags = eventTags.Where(t => t != null && GenericDataModelComparer.Instance.Equals(t.Event, clip.Data.CustomerClip.Event)).ToList();
        }

        return targetList;
    }

    /// <summary>
    /// Builds one created row per requested row, publishes them all in one CreateContentRowEvent,
    /// and returns a task for the capture-event saves.
    /// </summary>
    public Task CreateContentRowHandler(CreateContentRowRequestEventArgs args)
    {
        var tasks = new List<Task>();

        var createdRowArguments = new List<CreatedContentRow>();
        foreach (var rowArgument in args.Rows)
        {
            var startTimeAdjustment = rowArgument.Lead;
            // The lead is taken back from the current position and the result is clamped at 0. For
            // example, position 10000 with lead 3000 gives 7000, and position 2000 with lead 3000
            // gives 0.
            var startTime = Math.Max(0, _playbackState.AbsolutePosition - startTimeAdjustment);

            // Rows that use the media's duration end there; other manual rows keep a null, open
            // end.
            var endTime = rowArgument.EndTimeIsDuration ? (ulong)_playbackState.Duration : (ulong?)null;
            ulong? requestedEndTime = null;
            // For an auto clip the end is the position plus lag, and a segmented source also
            // limits start and end to its segment. The stored end is then clamped to the absolute
            // duration. For example, position 50000, lag 5000 and absolute duration 53000 give an
            // end of 53000, while RequestedEndTime keeps 55000.
            if (rowArgument.IsAutoClip())
            {
                var playbackState = _playbackState;
                var proposedEndTime = Convert.ToUInt64(playbackState.AbsolutePosition + rowArgument.Lag);
                if (rowArgument.MediaSource is IMediaSourceWithMp4SegmentSettings {Mp4SegmentSettings: not null} segmentedMediaSource)
                {
                    startTime = Math.Max(startTime, segmentedMediaSource.Mp4SegmentSettings.SegmentStartTime);
                    proposedEndTime = Math.Min(proposedEndTime, segmentedMediaSource.Mp4SegmentSettings.GetSegmentEndTime());
                }
                endTime = Convert.ToUInt64(Math.Min(playbackState.AbsoluteDuration, proposedEndTime));
                requestedEndTime = proposedEndTime;
            }

            var durationType = rowArgument.IsAutoClip() ? EventTimingDurationType.Automatic : EventTimingDurationType.Manual;

            LocalCaptureEvent localCaptureEvent = null;
            var savedLocalCaptureEventTask = Task.CompletedTask;
            // A null end is stored as TimeSpan.Zero, and InstanceTime is the playback position
            // only for auto clips.
            var eventTiming = new EventTiming
            {
                EventTimingType = EventAssetType.ActionClip,
                DurationType = durationType,
                StartTime = TimeSpan.FromMilliseconds(startTime),
                InstanceTime = rowArgument.IsAutoClip() ? TimeSpan.FromMilliseconds(_playbackState.AbsolutePosition) : null,
                EndTime = endTime.HasValue ? TimeSpan.FromMilliseconds(endTime.Value) : TimeSpan.Zero
            };

            // Only Pip and StreamMedia rows create and save a LocalCaptureEvent. Any other type
            // leaves it null with a completed save task.
            switch (rowArgument.ContentType)
            {
                case MediaContentType.Pip:
                    // Pip rows must carry an ISegmentMediaSourceProvider, because the result of
                    // the as-cast is used without a null check.
                    var proSegmentedMediaSource = rowArgument.MediaSource as ISegmentMediaSourceProvider;
                    localCaptureEvent = new LocalCaptureEvent
                    {
                        Sport = _user.Current.DefaultSport,
                        VideoSource = proSegmentedMediaSource.NewSourceWithTimings(eventTiming)
                    };
                    savedLocalCaptureEventTask = DataAggregator.LocalCaptureEvents.Create(localCaptureEvent);
                    break;
                case MediaContentType.StreamMedia:
                    // The null-conditional access lets the asset id be null when the source is not
                    // an IStreamMediaSource.
                    var streamMediaSource = rowArgument.MediaSource as IStreamMediaSource;
                    localCaptureEvent = new LocalCaptureEvent
                    {
                        Sport = _user.Current.DefaultSport,
                        VideoSource = new HyperAsset
                        {
                            Asset = new AssetRef
                            {
                                AssetId = streamMediaSource?.AssetRef?.AssetID
                            },
                            EventTimings = new List<EventTiming> { eventTiming }
                        }
                    };
                    savedLocalCaptureEventTask = DataAggregator.LocalCaptureEvents.Create(localCaptureEvent);
                    break;
            }

            createdRowArguments.Add(new CreatedContentRow(rowArgument.ButtonShapeType)
            {
                StartTime = (ulong)Convert.ToInt64(startTime),
                EndTime = endTime,
                MediaSource = rowArgument.MediaSource,
                Title = rowArgument.Title,
                Color = rowArgument.Color,
                ContentType = rowArgument.ContentType,
                Panel = rowArgument.TargetPanel,
                CustomerEvent = localCaptureEvent,
                Tags = rowArgument.Tags,
                DurationType = durationType,
                RequesterId = rowArgument.RequesterId,
                RequestedEndTime = requestedEndTime
            });

            // Saves are collected, not awaited, inside the loop.
            tasks.Add(savedLocalCaptureEventTask);

        }

        Logger.Information($"{createdRowArguments.Count} Row(s) created in {nameof(ContentManagementService)}.");

        // Rows are published before their capture-event saves finish. The returned Task.WhenAll
        // completes, or faults, once all of the saves do.
        EventsManager.GetEvent<CreateContentRowEvent>()
            .Publish(new CreateContentRowEventArgs(createdRowArguments.ToArray(), args.UsedTemplateId));

        return Task.WhenAll(tasks);
    }

    /// <summary>
    /// Forwards the request arguments unchanged as the follow-up event.
    /// </summary>
    protected internal virtual Task CopyContentRowsHandler(CopyContentRowsRequestEventArgs args)
    {
        EventsManager.Raise<CopyContentRowsEvent, CopyContentRowsEventArgs>(args);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Forwards the request arguments unchanged as the follow-up event.
    /// </summary>
    protected internal virtual Task AppendContentRowsToSequencerRowRequestHandler(AppendContentRowsToSequencerRowRequestEventArgs args)
    {
        EventsManager.Raise<AppendContentRowsToSequencerRowEvent, AppendContentRowsToSequencerRowEventArgs>(args);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Runs inside the busy dispatcher. It creates and saves the edit, raises NewEditCreatedEvent,
    /// copies any supplied clips onto it, and then opens it.
    /// </summary>
    public async Task CreateNewEditHandler(EditDataEventArgs args)
    {
        await _busy.Run(async (_bgrContext) =>
            {
                // MediaSources is null when no asset id is given, and ClipCount counts the
                // supplied clips, or 0 when there are none.
                var newEdit = new CustomerEdit
                {
                    Title = args.Title,
                    Sport = new DocumentRef(_user.Current.DefaultSport.Id),
                    EditType = args.EditType,
                    ClipCount = args.Clips?.Length ?? 0,
                    User = _user.Current.ToRefModel(),
                    Extended = new Dictionary<string, object>(),
                    Segments = new List<Segment>(),
                    Bookmarks = new List<Bookmark>(),
                    MediaSources = string.IsNullOrEmpty(args.AssetId) ? null : [new StreamMediaSource(new HyperAssetLookup { AssetID = args.AssetId })]
                };

                var newEditState = new CustomerEditState(newEdit);

                // Clip media sources are merged into the edit before CreateEdit, so they are saved
                // with it.
                if (args.Clips != null && args.Clips.Any())
                {
                    newEdit.MergeMediaSourcesToEdit(args.Clips.Select(c => c.Data.CustomerClip).ToArray());
                }

                await CreateEdit(newEditState);

                EventsManager.Raise<NewEditCreatedEvent, EditPanelDataEventArgs>(
                    new EditPanelDataEventArgs(args.EditType)
                    {
                        EditId = newEdit.Id
                    }
                );

                var isReadOnly = newEditState.IsSharedAsReadOnlyFor(_user.Current.UserId);
                // TeamSourceEdit gets a TeamSourceEditPlaylistType with RecordingSource.FourK;
                // every other type gets a plain PlaylistType. Both carry the read-only flag.
                var editRef = new EditActiveReference
                {
                    Title = newEdit.Title,
                    Edit = newEditState,
                    Clips = args.Clips,
                    PlaylistType = args.EditType == EditType.TeamSourceEdit
                        ? new TeamSourceEditPlaylistType(RecordingSource.FourK, isReadOnly)
                        : new PlaylistType(isReadOnly)
                };

                if (args.Clips != null && args.Clips.Any())
                {
                    // Clones each clip with Clone(true) and repoints it at the new edit. Capture
                    // events are saved first, then the clips, then the overlays, which is the same
                    // order DuplicateEditEventHandler uses. The opened reference then holds the
                    // clones instead of the originals.
                    var clips = args.Clips.Select(c => (CustomerClipState)c.Clone(true)).Tap(c => { c.Data.CustomerClip.Edit = new DocumentRef(newEdit.Id); }).ToArray();
                    await _editRelatedDataHelper.SaveClonedLocalCaptureEvents(clips).ConfigureAwait(false);
                    await DataAggregator.Clips.Create(clips).ConfigureAwait(false);
                    await SaveClipsOverlay(clips).ConfigureAwait(false);
                    editRef.Clips = clips;
                }

                // Opens the edit at the requested placement.
                EventsManager.Raise<OpenEditEvent, OpenEditEventArgs>(new OpenEditEventArgs(editRef, null, args.Placement, true, false));
            },
            "Creating new Edit"
        );
    }

    private Task AppendMediaToEditHandler(AppendMediaToEditEventArgs args)
    {
        return AppendMediaToEdit(args.EditId, args.AssetId);
    }

    /// <summary>
    /// Email sharing uses only the first edit, in-editor sharing uses all of them, and any other
    /// argument type does nothing.
    /// </summary>
    public Task ShareContentHandler(ShareContentEventArgs args)
    {
        return args switch
        {
            ShareContentViaEmailEventArgs => DoShareEditCreateUrl(args.Edits.FirstOrDefault()),
            ShareContentViaSynergyEventArgs => DoShareEditInEditor(args.Edits),
            _ => Task.CompletedTask
        };
    }

    private Task DoShareEditCreateUrl(ShareContentEventArgs.EditDetails editDetails)
    {
        if (editDetails == null) return Task.CompletedTask;

        return _busy.Run(async _bgrContext =>
        {
            await CreateAndShowUrl(editDetails);
        }, Resources.Processing);
    }

    /// <summary>
    /// Creates an invite for the edit and shows a URL made of the plugin URL with the invite id in
    /// the query string.
    /// </summary>
    private async Task CreateAndShowUrl(ShareContentEventArgs.EditDetails editDetails)
    {
        string inviteId;
        try
        {
            inviteId = await DataAggregator.Edits.ShareWithInvite(editDetails.Id).ConfigureAwait(false);
        }
        catch (OfflineChangesNotSyncedException ex)
        {
            Logger.Warning("Failed to share via URL - unsynced content for {@Edit} - {@Data}", new {editDetails.Id, editDetails.Title}, ex.Data);
            EventsManager.Raise<ServiceErrorEvent, ServiceErrorEventArgs>(new ServiceErrorEventArgs()
            {
                Title = Resources.ErrorTitle,
                Message = ex.Message
            });
            return;
        }
        // An empty invite id also ends with an error event instead of a URL.
        if (string.IsNullOrEmpty(inviteId))
        {
            EventsManager.Raise<ServiceErrorEvent, ServiceErrorEventArgs>(new ServiceErrorEventArgs()
            {
                Title = Resources.ErrorTitle,
                Message = Resources.SendEditViaEmailError
            });
            return;
        }

        await _userInteraction.ShowUrl(editDetails.Title, $"{_appConfigService.PluginUrl}?{WebQuery.InviteId}={inviteId}");
    }

    /// <summary>
    /// Lets the user choose viewers and editors, writes the choice to every selected edit, then
    /// optionally starts media uploads.
    /// </summary>
    private Task DoShareEditInEditor(IEnumerable<ShareContentEventArgs.EditDetails> editDetails)
    {
        if (editDetails == null || !editDetails.Any())
        {
            return Task.CompletedTask;
        }

        return _busy.Run(async _bgrContext =>
            {

                // get TeamMembers
                var members = _user.Current.TeamMembers;
                if (members == null || !members.Any())
                {
                    // The busy state is ended first, so the message appears without the busy
                    // indicator.
                    _busy.End(_bgrContext);

                    // show confirmation
                    await _userInteraction.ShowMessage(
                        "Edit Sharing",
                        "No other members have been detected on your team. If you think this is happening in error, please contact Pelberia Support.",
                        new[] { "OK" });

                    return;
                }

                // More than one edit gets the generic title "Edits".
                var title = editDetails.Count() > 1 ? "Edits" : editDetails.First().Title;

                // Loads all selected edits concurrently.
                var customerEdits = (await Task.WhenAll(editDetails.Select(edit => DataProvider.Edits.Get(edit.Id))).ConfigureAwait(false)).ToArray();

                var customersDict = members.ToDictionary(x => x.Id, x => x);
                // Current sharing is preselected only when exactly one edit is shared; with
                // several edits the dialog starts empty. Ids that are not current team members are
                // dropped.
                var readOnlyCustomers = (customerEdits.Length == 1 ? customerEdits[0].Data.SharedWithUsersReadOnly?.ToArray() : Array.Empty<string>()) ?? Array.Empty<string>();
                var readWriteCustomers = (customerEdits.Length == 1 ? customerEdits[0].Data.SharedWithUsersReadWrite?.ToArray() : Array.Empty<string>()) ?? Array.Empty<string>();

                var viewers = readOnlyCustomers.Select(id => customersDict.GetValueOrDefault(id)).Where(x => x != null).ToList();
                var editors = readWriteCustomers.Select(id => customersDict.GetValueOrDefault(id)).Where(x => x != null).ToList();

                var shareSelection = new ShareWithSelection(viewers, editors);

                var shareResult = await _userInteraction.SelectShareWith(title, shareSelection).ConfigureAwait(false);
                // A null result means the dialog was dismissed, and nothing changes.
                if (shareResult != null)
                {
                    // Computed before the sharing is saved. The confirmation is offered only when
                    // at least one viewer or editor was chosen and some edit needs media uploaded.
                    var mediaNeededToBeUploadedEdits = customerEdits.Where(_editMediaUploader.HasAssetsToConvertOrUpload).ToArray();
                    var shouldShowUploadMediaConfirmation = (shareResult.Viewers.Any() || shareResult.Editors.Any()) && mediaNeededToBeUploadedEdits.Length != 0;

                    // Every edit gets the same lists, replacing what it had, and is saved one at a
                    // time with SetSharedWith followed by Update.
                    foreach (var customerEdit in customerEdits)
                    {
                        customerEdit.Data.SharedWithUsersReadOnly = shareResult.Viewers.Select(x => x.Id).ToList();
                        customerEdit.Data.SharedWithUsersReadWrite = shareResult.Editors.Select(x => x.Id).ToList();
                        await DataAggregator.Edits.SetSharedWith(customerEdit);
                        await DataAggregator.Edits.Update(customerEdit);
                    }

                    if (shouldShowUploadMediaConfirmation)
                    {
                        var uploadMediaResultConfirmed = await ShowUploadMediaConfirmation(mediaNeededToBeUploadedEdits);
                        if (uploadMediaResultConfirmed)
                        {
                            foreach (var mediaNeededToBeUploadedEdit in mediaNeededToBeUploadedEdits)
                            {
                                await _editMediaUploader.InitiateUpload(mediaNeededToBeUploadedEdit);
                            }
                        }
                    }
                }
            },
            "Sharing Edit in Editor..."
        );
    }

    /// <summary>
    /// Returns true only for the first button, "OK". Any other result, such as "Later", returns
    /// false.
    /// </summary>
    private async Task<bool> ShowUploadMediaConfirmation(IReadOnlyList<CustomerEditState> edits)
    {
        var buttons = new[] { "OK", "Later" };

        var result = await _userInteraction.ShowMessage(
            "Sharing - Upload to Cloud",
            GetUploadMediaConfirmationMessage(edits),
            buttons);

        return result == 0;
    }

    /// <summary>
    /// Uses "edit" for exactly one edit and "edits" otherwise.
    /// </summary>
    private static string GetUploadMediaConfirmationMessage(IReadOnlyList<CustomerEditState> edits)
    {
        var editsLabelPart = edits.Count == 1 ? "edit" : "edits";
        return $"Do you want to upload the media in the {editsLabelPart} to the cloud now? "
               + "This will make your clips viewable by other members of your team.";
    }

    /// <summary>
    /// Empty here, so export happens only in a subclass that overrides this.
    /// </summary>
    protected virtual void ExportEditEventHandler(ExportEditEventArgs args)
    {
    }

    /// <summary>
    /// The import handlers here all complete immediately without doing anything; behavior comes
    /// from overrides.
    /// </summary>
    protected virtual Task BrowseAndImportEditEventHandler(EventArgs arg)
    {
        return Task.FromResult(1);
    }

    protected virtual Task BrowseAndImportEditXmlEventHandler(BrowseAndImportEditXmlEventArgs args)
    {
        return Task.FromResult(1);
    }

    protected virtual Task ImportEditEventHandler(ImportEditEventArgs arg)
    {
        return Task.FromResult(1);
    }

    protected virtual Task BrowseAndImportTaggingTemplateEventHandler(EventArgs arg)
    {
        return Task.FromResult(1);
    }

    protected virtual Task ImportTaggingTemplateEventHandler(ImportTaggingTemplateEventArgs arg)
    {
        return Task.FromResult(1);
    }

    /// <summary>
    /// Completes immediately without doing anything unless a subclass overrides it.
    /// </summary>
    protected virtual Task OpenOrFocusEditHandler(OpenOrFocusEditEventArgs arg)
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// An empty edit id returns null without loading anything.
    /// </summary>
    private async Task<CustomerEditState> AppendMediaToEdit(string editId, string assetId)
    {
        if (string.IsNullOrEmpty(editId))
        {
            return null;
        }

        var edit = await DataProvider.Edits.Get(editId);

        // The asset is added only when no existing asset has the same id. In that case Version is
        // raised by one and the edit is saved; a duplicate leaves the edit unchanged and unsaved.
        if (!edit.Data.GetAssets().Any(asset => asset.AssetID == assetId))
        {
            edit.Version++;
            edit.Data.MediaSources.Add(new StreamMediaSource(new HyperAssetLookup { AssetID = assetId }));
            await DataAggregator.Edits.Update(edit);
        }

        return edit;
    }

    /// <summary>
    /// Does nothing for null or empty input. The busy label is taken from the first edit's type and
    /// the count, so a mixed selection is labelled by the first edit.
    /// </summary>
    public async Task DuplicateEditEventHandler(EditStatesEventArgs args)
    {
        if (args?.Edits?.Any() == true)
        {
            var editType = args.Edits[0].Data.EditType;
            var title = editType == EditType.Custom 
                ? (args.Edits.Length > 1 ? "Duplicate Custom Edits" : "Duplicate Custom Edit")
                : (args.Edits.Length > 1 ? "Duplicate Timelines" : "Duplicate Timeline");

            await _busy.Run(async _bgrContext =>
            {
                foreach (var currentEdit in args!.Edits)
                {
                    IEnumerable<CustomerClipState> clips = await DataProvider.Clips.GetClips(currentEdit.Data.Id);
                    // The copy gets a " copy" suffix, the current user and their default sport.
                    // Extended and MediaSources are assigned as the same object references the
                    // source edit holds.
                    var newEdit = new CustomerEdit
                    {
                        Title = currentEdit.Data.Title + " copy",
                        Sport = new DocumentRef(_user.Current.DefaultSport.Id),
                        EditType = currentEdit.Data.EditType,
                        User = _user.Current.ToRefModel(),
                        ClipCount = clips.Count(),
                        Extended = currentEdit.Data.Extended,
                        MediaSources = currentEdit.Data.MediaSources
                    };
                    var editState = new CustomerEditState(newEdit);
                    // Sharing lists are reset so the copy starts unshared.
                    editState.Data.SharedWithUsersReadOnly = new List<string>();
                    editState.Data.SharedWithUsersReadWrite = new List<string>();
                    await CreateEdit(editState);


                    // Clips are cloned and repointed at the new edit, then saved with their
                    // capture events and overlays. Segments and bookmarks are copied only after
                    // the new edit and its clips are stored.
                    clips = clips.Select(c => (CustomerClipState)c.Clone(true)).Tap(c => { c.Data.CustomerClip.Edit = new DocumentRef(newEdit.Id); }).ToArray();
                    await _editRelatedDataHelper.SaveClonedLocalCaptureEvents(clips).ConfigureAwait(false);
                    await DataAggregator.Clips.Create(clips).ConfigureAwait(false);
                    await SaveClipsOverlay(clips).ConfigureAwait(false);

                    await _editRelatedDataHelper.DuplicateSegments(currentEdit, editState);
                    await _editRelatedDataHelper.DuplicateBookmarks(currentEdit, editState); 

                    // The event carries the source edit's id along with the new edit's id.
                    EventsManager.Raise<NewEditCreatedEvent, EditPanelDataEventArgs>(
                        new EditPanelDataEventArgs(newEdit.EditType.Value, false, false, null, currentEdit.Data.Id)
                        {
                            EditId = newEdit.Id
                        }
                    );
                }
            }, title);
        }
    }

    /// <summary>
    /// Skips clips without a text overlay and points each remaining overlay at its clip's id,
    /// changing the overlay objects in place. No save happens when no overlays are found.
    /// </summary>
    protected async Task SaveClipsOverlay(IEnumerable<CustomerClipState> clips)
    {
        var overlays = clips.Where(clip => clip?.Data?.TextOverlay != null).Select(clip =>
        {
            var textOverlay = clip.Data.TextOverlay;
            textOverlay.Clip = new DocumentRef(clip.Data.CustomerClip.Id);

            return textOverlay;
        }).ToArray();

        if (overlays.Any())
        {
            await DataAggregator.TextOverlays.Create(overlays.Select(to => new TextOverlayState(to))).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Builds, but does not save, an edit for a team-site reference. It is a Duration edit when the
    /// opening modes include DurationalRecording and a Custom edit otherwise.
    /// </summary>
    private CustomerEdit CreateEdit(TeamSiteReferenceBase editRef)
    {
        var newEdit = new CustomerEdit
        {
            Title = editRef.Title,
            Sport = new DocumentRef(_user.Current.DefaultSport.Id),
            EditType = editRef.PlaylistType.OpeningModes.HasFlag(PlaylistOpeningModes.DurationalRecording) ? EditType.Duration : EditType.Custom,
            User = _user.Current.ToRefModel(),
            Extended = new Dictionary<string, object>(),
            MediaSources = new List<MediaSource>(),
            Segments = new List<Segment>()
        };

        // A player id is stored under "playerID" unless it is empty or "0". For example, "17" is
        // kept and "0" is left out.
        if (!string.IsNullOrEmpty(editRef.PlayerId) && editRef.PlayerId != 0.ToString())
        {
            newEdit.Extended["playerID"] = editRef.PlayerId;
        }

        return newEdit;
    }

    /// <summary>
    /// The token is read only after the refresh has completed.
    /// </summary>
    private async Task<string> GetAccessToken()
    {
        await _accessTokenRefresher.RefreshAsync(CancellationToken.None);
        return _user.Current.Tokens.AccessToken;
    }

    /// <summary>
    /// Throws with the operation name so callers can tell which action needed a connection.
    /// </summary>
    private void EnsureOnline(string operation)
    {
        if (!_online.IsConnected) throw new NotSupportedInOfflineModeException(OfflineAccessMessage, operation);
    }
}
