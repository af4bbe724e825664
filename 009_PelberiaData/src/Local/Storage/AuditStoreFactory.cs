/*
 * Hands out audit stores for each entity type the data layer tracks. Every method builds a new
 * AuditStore<T> and gives it the CreateAudit method group of the injected database factory as its
 * database delegate. That store therefore asks the factory for a database on each Log call instead
 * of receiving one here. All stores share the IdSelector given to the constructor. Nothing is
 * cached, so calling a method twice gives two separate stores writing through the same factory.
 */
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.OfflineSupport.Audit;
using LanvaLix.Assets;
using LanvaLix.Config;
using LanvaLix.Editor;
using LanvaLix.Tagging;
using Pelberia.Data.Entities;

namespace Pelberia.Data.Local.Storage;

using Asset = LanvaLix.Assets.Asset;

public class AuditStoreFactory : IAuditStoreFactory
{
    private readonly ILocalDatabaseFactory _localDatabaseFactory;
    private readonly IdSelector _idSelector;

    /// <summary>
    /// Neither argument is checked. A null database factory makes each Create method throw a
    /// NullReferenceException when it binds the CreateAudit delegate, not later during logging.
    /// </summary>
    public AuditStoreFactory(
        ILocalDatabaseFactory localDatabaseFactory,
        IdSelector idSelector)
    {
        _localDatabaseFactory = localDatabaseFactory;
        _idSelector = idSelector;
    }

    public IAuditStore<CustomerEdit> CreateCustomerEditAuditStore()
    {
        return new AuditStore<CustomerEdit>(_localDatabaseFactory.CreateAudit, _idSelector);
    }

    public IAuditStore<EditsOrderEntity> CreateEditsOrderAuditStore()
    {
        return new AuditStore<EditsOrderEntity>(_localDatabaseFactory.CreateAudit, _idSelector);
    }

    public IAuditStore<EditorClipEntity> CreateEditorClipAuditStore()
    {
        return new AuditStore<EditorClipEntity>(_localDatabaseFactory.CreateAudit, _idSelector);
    }

    public IAuditStore<SlideDataEntity> CreateSlideDataAuditStore()
    {
        return new AuditStore<SlideDataEntity>(_localDatabaseFactory.CreateAudit, _idSelector);
    }

    public IAuditStore<ClipsOrderEntity> CreateClipsOrderAuditStore()
    {
        return new AuditStore<ClipsOrderEntity>(_localDatabaseFactory.CreateAudit, _idSelector);
    }

    public IAuditStore<TextOverlay> CreateTextOverlayAuditStore()
    {
        return new AuditStore<TextOverlay>(_localDatabaseFactory.CreateAudit, _idSelector);
    }

    public IAuditStore<ImageOverlayEntity> CreateImageOverlayAuditStore()
    {
        return new AuditStore<ImageOverlayEntity>(_localDatabaseFactory.CreateAudit, _idSelector);
    }

    public IAuditStore<ApplicationDataEntity> CreateApplicationDataAuditStore()
    {
        return new AuditStore<ApplicationDataEntity>(_localDatabaseFactory.CreateAudit, _idSelector);
    }

    public IAuditStore<LocalCaptureEvent> CreateLocalCaptureEventAuditStore()
    {
        return new AuditStore<LocalCaptureEvent>(_localDatabaseFactory.CreateAudit, _idSelector);
    }

    /// <summary>
    /// Asset here is LanvaLix.Assets.Asset through the using alias at the top of the file, so this
    /// store audits that type.
    /// </summary>
    public IAuditStore<Asset> CreateAssetAuditStore()
    {
        return new AuditStore<Asset>(_localDatabaseFactory.CreateAudit, _idSelector);
    }

    public IAuditStore<TaggingTemplate> CreateTaggingTemplateAuditStore()
    {
        return new AuditStore<TaggingTemplate>(_localDatabaseFactory.CreateAudit, _idSelector);
    }

    public IAuditStore<EventTag> CreateEventTagAuditStore()
    {
        return new AuditStore<EventTag>(_localDatabaseFactory.CreateAudit, _idSelector);
    }

    public IAuditStore<GenericItem> CreateGenericItemAuditStore()
    {
        return new AuditStore<GenericItem>(_localDatabaseFactory.CreateAudit, _idSelector);
    }

    public IAuditStore<EditorFolder> CreateEditorFolderAuditStore()
    {
        return new AuditStore<EditorFolder>(_localDatabaseFactory.CreateAudit, _idSelector);
    }

    public IAuditStore<EditsFolder> CreateEditsFolderAuditStore()
    {
        return new AuditStore<EditsFolder>(_localDatabaseFactory.CreateAudit, _idSelector);
    }

    public IAuditStore<ChatMessage> CreateChatMessageAuditStore()
    {
        return new AuditStore<ChatMessage>(_localDatabaseFactory.CreateAudit, _idSelector);
    }
}
