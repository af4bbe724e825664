using Pelberia.Client.Data.Composition.OfflineSupport.Helpers;
using Pelberia.Data.Commands;
using Pelberia.Data.Entities;
using Pelberia.Data.Local;
using Pelberia.Data.Local.Storage;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.Queries;
using Pelberia.Data.Web;
using LanvaLix.Editor;

namespace Pelberia.Data.Composition.OfflineSupport.Synchronization;

/// <summary>
/// The chain steps that DataSynchronizersWiring builds: each takes its stores from the factories,
/// and runs one collection's synchronizer (of this factory's parts, or written here over its
/// SyncToOnline/BulkSyncToOnline) under the online and offline monitors.
/// </summary>
internal static partial class DataSynchronizerFactory
{
    // Retry limits of failed clip changes: up to 30 attempts, spaced by 15 minutes times the attempt count.
    private const int ClipsMaxRetry = 30;
    private static readonly TimeSpan ClipsGraceInterval = TimeSpan.FromMinutes(15);

    private static SynchronizationChainStep Step<T>(string comment, DataSynchronizer<T> synchronizer, IOnline online, IOffline offline)
        => new SynchronizationChainStep(comment, cancellation => synchronizer(cancellation), online, offline);

    /// <summary>
    /// A pass that reads the pending change groups and hands them to push; nothing is sent when
    /// the local query fails or finds no changes.
    /// </summary>
    private static DataSynchronizer<T> Pending<T>(IOffline offline, IChangesFilter<T> changesFilter, Func<IDictionary<string, ChangeSet<T>>, Task> push)
        => async cancellation =>
        {
            var changes = await offline.TryQuery(() => changesFilter.GetAll(g => g.HasChanges));
            if (changes.SuccessAndAnyChanges())
            {
                await push(changes.Result);
            }
        };

    public static SynchronizationChainStep CreateEditsSynchronizer(IDataEditsProvider webProvider, IDataEditsCommands webCommands, PermanentStoreFactory permanentStoreFactory, ChangesStoreFactory changesStoreFactory, AuditStoreFactory auditStoreFactory, IOnline online, IOffline offline)
    {
        var changeStore = changesStoreFactory.CreateCustomerEditChangeStore();
        return Step("Edits.Synchronizer", Pending(offline, ChangesFilterFactory.CreateCustomerEditChangesFilter(changeStore), changes =>
            SyncToOnline(changes, permanentStoreFactory.CreateCustomerEditStore(), changeStore, auditStoreFactory.CreateCustomerEditAuditStore(),
                async changeGroup => (await webProvider.Get(changeGroup.Key))?.Data,
                edit => webCommands.Create(new CustomerEditState(edit)),
                edit => webCommands.Update(new[] { new CustomerEditState(edit) }),
                editId => webCommands.Delete(new[] { editId }),
                online, offline)), online, offline);
    }

    public static SynchronizationChainStep CreateClipsSynchronizer(IDataClipsProvider webProvider, IDataClipsCommands webCommands, PermanentStoreFactory permanentStoreFactory, ChangesStoreFactory changesStoreFactory, AuditStoreFactory auditStoreFactory, IOnline online, IOffline offline)
    {
        var changeStore = changesStoreFactory.CreateEditorClipChangeStore();
        return Step("Clips.Synchronizer", CreateEditorClipSynchronizer(webProvider, webCommands, online, offline,
            ChangesFilterFactory.CreateEditorClipChangesFilter(changeStore), permanentStoreFactory.CreateEditorClipStore(), changeStore,
            auditStoreFactory.CreateEditorClipAuditStore(), ClipsMaxRetry, ClipsGraceInterval), online, offline);
    }

    public static SynchronizationChainStep CreateClipsOrderSynchronizer(IDataClipsProvider webProvider, IDataClipsCommands webCommands, PermanentStoreFactory permanentStoreFactory, ChangesStoreFactory changesStoreFactory, AuditStoreFactory auditStoreFactory, IOnline online, IOffline offline)
    {
        var changeStore = changesStoreFactory.CreateClipsOrderChangesStore();
        return Step("ClipsOrder.Synchronizer", CreateClipsOrderSynchronizer(webProvider, webCommands, online, offline,
            ChangesFilterFactory.CreateClipsOrderChangesFilter(changeStore), permanentStoreFactory.CreateClipsOrderStore(), changeStore,
            auditStoreFactory.CreateClipsOrderAuditStore()), online, offline);
    }

    public static SynchronizationChainStep CreateSlidesSynchronizer(IDataClipsProvider webProvider, IDataClipsCommands webCommands, PermanentStoreFactory permanentStoreFactory, ChangesStoreFactory changesStoreFactory, AuditStoreFactory auditStoreFactory, IOnline online, IOffline offline)
    {
        var changeStore = changesStoreFactory.CreateSlideDataChangesStore();
        return Step("Slides.Synchronizer", CreateSlideDataSynchronizer(webCommands, online, offline,
            ChangesFilterFactory.CreateSlideDataChangesFilter(changeStore), permanentStoreFactory.CreateSlideDataStore(), changeStore,
            auditStoreFactory.CreateSlideDataAuditStore()), online, offline);
    }

    public static SynchronizationChainStep CreateTextOverlaySynchronizer(IDataTextOverlaysProvider webProvider, ITextOverlaysCommands webCommands, PermanentStoreFactory permanentStoreFactory, ChangesStoreFactory changesStoreFactory, AuditStoreFactory auditStoreFactory, IOnline online, IOffline offline)
    {
        var changeStore = changesStoreFactory.CreateTextOverlayChangesStore();
        return Step("TextOverlays.Synchronizer", BuildDataSynchronizerStep3(offline, ChangesFilterFactory.CreateTextOverlayChangesFilter(changeStore),
            permanentStoreFactory.CreateTextOverlayStore(), changeStore, auditStoreFactory.CreateTextOverlayAuditStore(), webProvider, webCommands, online), online, offline);
    }

    /// <summary>
    /// Overlay images are only uploaded: the service is not asked for its copy, a changed image is
    /// uploaded again, and there is no delete command for them.
    /// </summary>
    public static SynchronizationChainStep CreateImageOverlaySynchronizer(IDataTextOverlaysProvider webProvider, ITextOverlaysCommands webCommands, PermanentStoreFactory permanentStoreFactory, ChangesStoreFactory changesStoreFactory, AuditStoreFactory auditStoreFactory, IOnline online, IOffline offline)
    {
        var changeStore = changesStoreFactory.CreateImageOverlayChangesStore();
        return Step("ImageOverlays.Synchronizer", Pending(offline, ChangesFilterFactory.CreateImageOverlayChangesFilter(changeStore), changes =>
            SyncToOnline(changes, permanentStoreFactory.CreateImageOverlayStore(), changeStore, auditStoreFactory.CreateImageOverlayAuditStore(),
                changeGroup => Task.FromResult<ImageOverlayEntity>(null),
                webCommands.AddImage,
                webCommands.AddImage,
                _ => Task.CompletedTask,
                online, offline)), online, offline);
    }

    public static SynchronizationChainStep CreateAppDataSynchronizer(IDataApplicationStorageProvider webProvider, IDataApplicationStorageCommands webCommands, PermanentStoreFactory permanentStoreFactory, ChangesStoreFactory changesStoreFactory, AuditStoreFactory auditStoreFactory, IOnline online, IOffline offline)
    {
        var changeStore = changesStoreFactory.CreateApplicationDataChangesStore();
        return Step("AppData.Synchronizer", BuildDataSynchronizerStep2(offline, ChangesFilterFactory.CreateApplicationDataChangesFilter(changeStore),
            permanentStoreFactory.CreateApplicationDataStore(), changeStore, auditStoreFactory.CreateApplicationDataAuditStore(), webProvider, webCommands, online), online, offline);
    }

    public static SynchronizationChainStep CreateLocalCaptureEventsSynchronizer(IDataLocalCaptureEventsProvider webProvider, IDataLocalCaptureEventsCommands webCommands, PermanentStoreFactory permanentStoreFactory, ChangesStoreFactory changesStoreFactory, AuditStoreFactory auditStoreFactory, IOnline online, IOffline offline)
    {
        var changeStore = changesStoreFactory.CreateLocalCaptureEventChangesStore();
        return Step("LocalCaptureEvents.Synchronizer", CreateLocalCaptureEventSynchronizer(webProvider, webCommands, online, offline,
            ChangesFilterFactory.CreateLocalCaptureEventChangesFilter(changeStore), permanentStoreFactory.CreateLocalCaptureEventStore(), changeStore,
            auditStoreFactory.CreateLocalCaptureEventAuditStore()), online, offline);
    }

    public static SynchronizationChainStep CreateGenericItemSynchronizer(IDataGenericItemsProvider webProvider, IDataGenericItemsCommands webCommands, PermanentStoreFactory permanentStoreFactory, ChangesStoreFactory changesStoreFactory, AuditStoreFactory auditStoreFactory, IOnline online, IOffline offline)
    {
        var changeStore = changesStoreFactory.CreateGenericItemChangesStore();
        return Step("GenericItems.Synchronizer", Pending(offline, ChangesFilterFactory.CreateGenericItemChangesFilter(changeStore), changes =>
            SyncToOnline(changes, permanentStoreFactory.CreateGenericItemsStore(), changeStore, auditStoreFactory.CreateGenericItemAuditStore(),
                changeGroup => webProvider.GetById(changeGroup.Key),
                webCommands.Create,
                webCommands.Update,
                webCommands.Delete,
                online, offline)), online, offline);
    }

    public static SynchronizationChainStep CreateTaggingTemplatesSynchronizer(IDataEventTagsProvider webProvider, IEventTagsCommands webCommands, PermanentStoreFactory permanentStoreFactory, ChangesStoreFactory changesStoreFactory, AuditStoreFactory auditStoreFactory, IOnline online, IOffline offline)
    {
        var changeStore = changesStoreFactory.CreateTaggingTemplateChangesStore();
        return Step("TaggingTemplates.Synchronizer", BuildDataSynchronizerStep4(offline, ChangesFilterFactory.CreateTaggingTemplateChangesFilter(changeStore),
            permanentStoreFactory.CreateTaggingTemplateStore(), changeStore, auditStoreFactory.CreateTaggingTemplateAuditStore(), webProvider, webCommands, online), online, offline);
    }

    /// <summary>
    /// The service adds a tag again over its stored copy, so a changed tag is sent with Add; a
    /// deleted tag is removed as the service holds it.
    /// </summary>
    public static SynchronizationChainStep CreateEventTagsSynchronizer(IDataEventTagsProvider webProvider, IEventTagsCommands webCommands, PermanentStoreFactory permanentStoreFactory, ChangesStoreFactory changesStoreFactory, AuditStoreFactory auditStoreFactory, IOnline online, IOffline offline)
    {
        var changeStore = changesStoreFactory.CreateEventTagChangesStore();
        return Step("EventTags.Synchronizer", Pending(offline, ChangesFilterFactory.CreateEventTagChangesFilter(changeStore), changes =>
            SyncToOnline(changes, permanentStoreFactory.CreateEventTagStore(), changeStore, auditStoreFactory.CreateEventTagAuditStore(),
                changeGroup => webProvider.Get(changeGroup.Key),
                webCommands.Add,
                webCommands.Add,
                async tagId => await webCommands.Remove(await webProvider.Get(tagId)),
                online, offline)), online, offline);
    }

    public static SynchronizationChainStep CreateAssetsSynchronizer(IDataAssetsProvider webProvider, IDataAssetsCommands webCommands, PermanentStoreFactory permanentStoreFactory, ChangesStoreFactory changesStoreFactory, AuditStoreFactory auditStoreFactory, IOnline online, IOffline offline)
    {
        var changeStore = changesStoreFactory.CreateAssetChangesStore();
        return Step("Assets.Synchronizer", CreateAssetsSynchronizer(webProvider, webCommands, online, offline,
            ChangesFilterFactory.CreateAssetChangesFilter(changeStore), permanentStoreFactory.CreateAssetStore(), changeStore,
            auditStoreFactory.CreateAssetAuditStore()), online, offline);
    }

    /// <summary>
    /// Watched marks are only reported, all pending ones in one call; they are never read back.
    /// </summary>
    public static SynchronizationChainStep CreateClipWatchedSynchronizer(IDataCommonCommands webCommands, ChangesStoreFactory changesStoreFactory, IOnline online, IOffline offline)
    {
        var changeStore = changesStoreFactory.CreateClipWatchedChangesStore();
        return Step("ClipWatched.Synchronizer", Pending(offline, ChangesFilterFactory.CreateClipWatchedFilter(changeStore), changes =>
            BulkSyncToOnline(changes, null, changeStore, null,
                _ => Task.FromResult(Enumerable.Empty<ClipWatchedEntity>()),
                watched => webCommands.ReportClipWatched(watched.ToArray()),
                watched => webCommands.ReportClipWatched(watched.ToArray()),
                _ => Task.CompletedTask,
                online, offline)), online, offline);
    }

    public static SynchronizationChainStep CreateEditorFoldersSynchronizer(IDataEditorFoldersProvider webProvider, IDataEditorFoldersCommands webCommands, PermanentStoreFactory permanentStoreFactory, ChangesStoreFactory changesStoreFactory, AuditStoreFactory auditStoreFactory, IOnline online, IOffline offline)
    {
        var changeStore = changesStoreFactory.CreateEditorFolderChangeStore();
        return Step("EditorFolders.Synchronizer", Pending(offline, ChangesFilterFactory.CreateEditorFolderChangesFilter(changeStore), changes =>
            SyncToOnline(changes, permanentStoreFactory.CreateEditorFolderStore(), changeStore, auditStoreFactory.CreateEditorFolderAuditStore(),
                changeGroup => webProvider.Get(changeGroup.Key),
                folder => webCommands.Create(new EditorFolderState(folder)),
                folder => webCommands.Update(new[] { new EditorFolderState(folder) }),
                folderId => webCommands.Delete(new[] { folderId }),
                online, offline)), online, offline);
    }

    public static SynchronizationChainStep CreateChatMessageSynchronizer(IDataChatMessagesProvider webProvider, IDataChatMessagesCommands webCommands, PermanentStoreFactory permanentStoreFactory, ChangesStoreFactory changesStoreFactory, AuditStoreFactory auditStoreFactory, IOnline online, IOffline offline)
    {
        var changeStore = changesStoreFactory.CreateChatMessageChangesStore();
        return Step("ChatMessages.Synchronizer", Pending(offline, ChangesFilterFactory.CreateChatMessageChangesFilter(changeStore), changes =>
            SyncToOnline(changes, permanentStoreFactory.CreateChatMessageStore(), changeStore, auditStoreFactory.CreateChatMessageAuditStore(),
                changeGroup => webProvider.Get(changeGroup.Key),
                webCommands.Create,
                webCommands.Update,
                webCommands.Delete,
                online, offline)), online, offline);
    }
}
