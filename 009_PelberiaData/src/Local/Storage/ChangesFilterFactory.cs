/*
 * Wraps a changes store supplied by the caller in a ChangesFilter of the same entity type. The
 * class holds no state and makes no lookups of its own. Each method only constructs a new
 * ChangesFilter<T> around the store it is given, so the caller decides which store, and which
 * pending changes, the filter works over. Calling a method twice yields two filter objects built
 * on the same store argument. The set of entity types covered here is not the same as in the audit
 * store factory, since ClipWatchedEntity has a filter method here but no audit store method there.
 */
using Pelberia.Data.Entities;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Assets;
using LanvaLix.Config;
using LanvaLix.Editor;
using LanvaLix.Tagging;

namespace Pelberia.Data.Local.Storage;

using Asset = LanvaLix.Assets.Asset;
public static class ChangesFilterFactory
{
    /// <summary>
    /// No argument checks are made here, so a null store goes straight to the ChangesFilter
    /// constructor, and what happens then is up to that constructor.
    /// </summary>
    public static IChangesFilter<CustomerEdit> CreateCustomerEditChangesFilter(IChangesStore<CustomerEdit> editChangesStore)
    {
        return new ChangesFilter<CustomerEdit>(editChangesStore);
    }
    public static IChangesFilter<EditsOrderEntity> CreateEditsOrderChangesFilter(IChangesStore<EditsOrderEntity> orderChangesStore) 
    {
        return new ChangesFilter<EditsOrderEntity>(orderChangesStore);
    }
    public static IChangesFilter<EditorClipEntity> CreateEditorClipChangesFilter(IChangesStore<EditorClipEntity> clipChangesStore)
    {
        return new ChangesFilter<EditorClipEntity>(clipChangesStore);
    }
    public static IChangesFilter<SlideDataEntity> CreateSlideDataChangesFilter(IChangesStore<SlideDataEntity> slideChangesStore)
    {
        return new ChangesFilter<SlideDataEntity>(slideChangesStore);
    }
    public static IChangesFilter<ClipsOrderEntity> CreateClipsOrderChangesFilter(IChangesStore<ClipsOrderEntity> clipsOrderChanges)
    {
        return new ChangesFilter<ClipsOrderEntity>(clipsOrderChanges);
    }
    public static IChangesFilter<LocalCaptureEvent> CreateLocalCaptureEventChangesFilter(IChangesStore<LocalCaptureEvent> localCaptureEventChangesStore)
    {
        return new ChangesFilter<LocalCaptureEvent>(localCaptureEventChangesStore);
    }
    /// <summary>
    /// Unlike most methods here, this one returns the concrete
    /// ChangesFilter&lt;ApplicationDataEntity&gt; rather than the interface, so callers can reach
    /// members outside IChangesFilter. The TextOverlay and GenericItem methods do the same.
    /// </summary>
    public static ChangesFilter<ApplicationDataEntity> CreateApplicationDataChangesFilter(IChangesStore<ApplicationDataEntity> appDataChangeStore)
    {
        return new ChangesFilter<ApplicationDataEntity>(appDataChangeStore);
    }
    public static ChangesFilter<TextOverlay> CreateTextOverlayChangesFilter(IChangesStore<TextOverlay> textoverlayChangeStore)
    {
        return new ChangesFilter<TextOverlay>(textoverlayChangeStore);
    }
    public static IChangesFilter<ImageOverlayEntity> CreateImageOverlayChangesFilter(IChangesStore<ImageOverlayEntity> imageChangeStore)
    {
        return new ChangesFilter<ImageOverlayEntity>(imageChangeStore);
    }
    public static ChangesFilter<GenericItem> CreateGenericItemChangesFilter(IChangesStore<GenericItem> genericItemChangeStore)
    {
        return new ChangesFilter<GenericItem>(genericItemChangeStore);
    }
    /// <summary>
    /// Asset resolves to LanvaLix.Assets.Asset through the using alias above the class.
    /// </summary>
    public static IChangesFilter<Asset> CreateAssetChangesFilter(IChangesStore<Asset> assetChangeStore)
    {
        return new ChangesFilter<Asset>(assetChangeStore);
    }
    public static IChangesFilter<TaggingTemplate> CreateTaggingTemplateChangesFilter(IChangesStore<TaggingTemplate> templateChangesStore)
    {
        return new ChangesFilter<TaggingTemplate>(templateChangesStore);
    }
    public static IChangesFilter<EventTag> CreateEventTagChangesFilter(IChangesStore<EventTag> eventTagChangesStore)
    {
        return new ChangesFilter<EventTag>(eventTagChangesStore);
    }
    public static IChangesFilter<ClipWatchedEntity> CreateClipWatchedFilter(IChangesStore<ClipWatchedEntity> imageChangeStore)
    {
        return new ChangesFilter<ClipWatchedEntity>(imageChangeStore);
    }
    public static IChangesFilter<EditorFolder> CreateEditorFolderChangesFilter(IChangesStore<EditorFolder> editorFolderChangesStore)
    {
        return new ChangesFilter<EditorFolder>(editorFolderChangesStore);
    }
    public static IChangesFilter<EditsFolder> CreateEditsFolderChangesFilter(IChangesStore<EditsFolder> editsFolderChangesStore)
    {
        return new ChangesFilter<EditsFolder>(editsFolderChangesStore);
    }
    public static IChangesFilter<ChatMessage> CreateChatMessageChangesFilter(IChangesStore<ChatMessage> chatMessageChangesStore)
    {
        return new ChangesFilter<ChatMessage>(chatMessageChangesStore);
    }
}
