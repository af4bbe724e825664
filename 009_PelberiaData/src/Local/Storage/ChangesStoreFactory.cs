/*
 * Hands out change stores for each entity type that supports offline edits. Every public method
 * routes to one generic helper, so each call builds a new ChangesStore over the shared database
 * factory, id factory and id selector. Nothing is cached, so callers that need a single store per
 * type must keep the instance they received.
 */
using Pelberia.Data.OfflineSupport;
using LanvaLix.Assets;
using LanvaLix.Editor;
using Pelberia.Data.Entities;
using LanvaLix.Config;
using LanvaLix.Tagging;
using Pelberia.Data.Composition.OfflineSupport;

namespace Pelberia.Data.Local.Storage;

using Asset = LanvaLix.Assets.Asset;

public class ChangesStoreFactory : IChangesStoreFactory
{
    private readonly ILocalDatabaseFactory _localDatabaseFactory;
    /// <summary>
    /// Passed unchanged to every store; this factory never calls it itself.
    /// </summary>
    private readonly IdFactory _idFactory;
    private readonly IdSelector _idSelector;

    public ChangesStoreFactory(ILocalDatabaseFactory localDatabaseFactory, IdFactory idFactory, IdSelector idSelector)
    {
        _localDatabaseFactory = localDatabaseFactory;
        _idFactory = idFactory;
        _idSelector = idSelector;
    }
    
    public IChangesStore<CustomerEdit> CreateCustomerEditChangeStore() => CreateChangesStore<CustomerEdit>();
    public IChangesStore<EditsOrderEntity> CreateEditsOrderChangesStore() => CreateChangesStore<EditsOrderEntity>();
    public IChangesStore<EditorClipEntity> CreateEditorClipChangeStore() => CreateChangesStore<EditorClipEntity>();
    public IChangesStore<SlideDataEntity> CreateSlideDataChangesStore() => CreateChangesStore<SlideDataEntity>();
    public IChangesStore<ClipsOrderEntity> CreateClipsOrderChangesStore() => CreateChangesStore<ClipsOrderEntity>();
    public IChangesStore<TextOverlay> CreateTextOverlayChangesStore() => CreateChangesStore<TextOverlay>();
    public IChangesStore<ImageOverlayEntity> CreateImageOverlayChangesStore() => CreateChangesStore<ImageOverlayEntity>();
    public IChangesStore<ApplicationDataEntity> CreateApplicationDataChangesStore() => CreateChangesStore<ApplicationDataEntity>();
    public IChangesStore<LocalCaptureEvent> CreateLocalCaptureEventChangesStore() => CreateChangesStore<LocalCaptureEvent>();
    public IChangesStore<Asset> CreateAssetChangesStore() => CreateChangesStore<Asset>();
    public IChangesStore<TaggingTemplate> CreateTaggingTemplateChangesStore() => CreateChangesStore<TaggingTemplate>();
    public IChangesStore<EventTag> CreateEventTagChangesStore() => CreateChangesStore<EventTag>();
    public IChangesStore<ClipWatchedEntity> CreateClipWatchedChangesStore() => CreateChangesStore<ClipWatchedEntity>();
    public IChangesStore<GenericItem> CreateGenericItemChangesStore() => CreateChangesStore<GenericItem>();
    public IChangesStore<EditorFolder> CreateEditorFolderChangeStore() => CreateChangesStore<EditorFolder>();
    public IChangesStore<EditsFolder> CreateEditsFolderChangeStore() => CreateChangesStore<EditsFolder>();

    public IChangesStore<ChatMessage> CreateChatMessageChangesStore() => CreateChangesStore<ChatMessage>();

    /// <summary>
    /// CreateChanges is passed as a delegate rather than called here, so building a store does not
    /// by itself open the changes database. Supporting another entity type only needs one more
    /// public method that calls this helper.
    /// </summary>
    private ChangesStore<T> CreateChangesStore<T>() => new(_localDatabaseFactory.CreateChanges, _idFactory, _idSelector);
}
