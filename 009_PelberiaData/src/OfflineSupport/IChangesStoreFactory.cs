/*
 * Creates a change store for each tracked entity type, seventeen in all. They cover edits and
 * their order, clips, local capture events, slides and clip order, text and image overlays,
 * application data, assets, tagging templates, event tags, watched clips, generic items, both
 * folder types and chat messages.
 */
using LanvaLix.Assets;
using LanvaLix.Config;
using LanvaLix.Editor;
using LanvaLix.Tagging;
using Pelberia.Data.Entities;

namespace Pelberia.Data.OfflineSupport;

public interface IChangesStoreFactory
{
    IChangesStore<CustomerEdit> CreateCustomerEditChangeStore();

    IChangesStore<EditsOrderEntity> CreateEditsOrderChangesStore();

    IChangesStore<EditorClipEntity> CreateEditorClipChangeStore();

    IChangesStore<LocalCaptureEvent> CreateLocalCaptureEventChangesStore();

    IChangesStore<SlideDataEntity> CreateSlideDataChangesStore();

    IChangesStore<ClipsOrderEntity> CreateClipsOrderChangesStore();

    IChangesStore<LanvaLix.Editor.TextOverlay> CreateTextOverlayChangesStore();

    IChangesStore<ImageOverlayEntity> CreateImageOverlayChangesStore();

    IChangesStore<ApplicationDataEntity> CreateApplicationDataChangesStore();

    IChangesStore<LanvaLix.Assets.Asset> CreateAssetChangesStore();

    IChangesStore<TaggingTemplate> CreateTaggingTemplateChangesStore();

    IChangesStore<EventTag> CreateEventTagChangesStore();

	/// <summary>
	/// Watched clips are the one type here with no counterpart in IAuditStoreFactory.
	/// </summary>
	IChangesStore<ClipWatchedEntity> CreateClipWatchedChangesStore();

	IChangesStore<GenericItem> CreateGenericItemChangesStore();

	IChangesStore<EditorFolder> CreateEditorFolderChangeStore();

	IChangesStore<EditsFolder> CreateEditsFolderChangeStore();

    IChangesStore<ChatMessage> CreateChatMessageChangesStore();
}
