/*
 * Creates typed audit stores, one method per entity type, sixteen in all. The types match those of
 * IChangesStoreFactory, except that there is no audit store for ClipWatchedEntity. So every entity
 * type with a change store, apart from watched clips, has a matching audit store here.
 */
using LanvaLix.Assets;
using LanvaLix.Config;
using LanvaLix.Editor;
using LanvaLix.Sport;
using LanvaLix.Tagging;
using Pelberia.Data.Entities;

namespace Pelberia.Data.OfflineSupport.Audit;

public interface IAuditStoreFactory
{
	IAuditStore<CustomerEdit> CreateCustomerEditAuditStore();

	IAuditStore<EditsOrderEntity> CreateEditsOrderAuditStore();

	IAuditStore<EditorClipEntity> CreateEditorClipAuditStore();

	IAuditStore<LocalCaptureEvent> CreateLocalCaptureEventAuditStore();

	IAuditStore<SlideDataEntity> CreateSlideDataAuditStore();

	IAuditStore<ClipsOrderEntity> CreateClipsOrderAuditStore();

	IAuditStore<TextOverlay> CreateTextOverlayAuditStore();

	IAuditStore<ImageOverlayEntity> CreateImageOverlayAuditStore();

	IAuditStore<ApplicationDataEntity> CreateApplicationDataAuditStore();

	IAuditStore<LanvaLix.Assets.Asset> CreateAssetAuditStore();

	IAuditStore<TaggingTemplate> CreateTaggingTemplateAuditStore();

	IAuditStore<EventTag> CreateEventTagAuditStore();

	IAuditStore<GenericItem> CreateGenericItemAuditStore();

    IAuditStore<EditorFolder> CreateEditorFolderAuditStore();

    IAuditStore<EditsFolder> CreateEditsFolderAuditStore();

    IAuditStore<ChatMessage> CreateChatMessageAuditStore();
}
