/*
 * Single entry point that bundles fourteen command groups with observable streams that report
 * changes. There is one command group per kind of stored item, plus common and security commands.
 * Clips, clip arrangements and edits each have a Writes stream beside their Changes stream. Edit
 * arrangements, text overlays, event tags, templates, practice sessions, watched clips, folders
 * and chat messages expose a Changes stream only.
 */
using Pelberia.Data.Entities;
using LanvaLix.Editor;

namespace Pelberia.Data.Commands;

public interface IDataAggregator
{
    IDataApplicationStorageCommands ApplicationStorage { get; }

    IDataEditsCommands Edits { get; }

    IDataClipsCommands Clips { get; }

    ITextOverlaysCommands TextOverlays { get; }

    IEventTagsCommands EventTags { get; }

    IDataAssetsCommands Assets { get; }

    IDataLocalCaptureEventsCommands LocalCaptureEvents { get; }

    IDataPracticeSessionsCommands PracticeSessions { get; }

    IDataEditorFoldersCommands EditorFolders { get; }

    IDataCommonCommands Common { get; }

    IDataSecurityCommands Security { get; }

    IDataGenericItemsCommands GenericItems { get; }

    IDataExternalAssetCommands ExternalAssets { get; }

    IDataChatMessagesCommands ChatMessages { get; }

    IObservable<CustomerClipState> ClipChanges { get; }

    /// <summary>
    /// Internal, so only this assembly or its friend assemblies can reach it. Clip, clip
    /// arrangement, edit and edit arrangement changes each have such an internal observer beside
    /// their public stream.
    /// </summary>
    internal IObserver<CustomerClipState> ClipChangesObserver { get; }

    IObservable<CustomerClipOperation> ClipArrangementChanges { get; }

    internal IObserver<CustomerClipOperation> ClipArrangementChangesObserver { get; }

    IObservable<CustomerEditState> EditChanges { get; }

    internal IObserver<CustomerEditState> EditChangesObserver { get; }

    IObservable<CustomerEditOperation> EditArrangementChanges { get; }

    internal IObserver<CustomerEditOperation> EditArrangementChangesObserver { get; }

    IObservable<CustomerClipState> ClipWrites { get; }

    IObservable<CustomerClipOperation> ClipArrangementWrites { get; }

    IObservable<CustomerEditState> EditWrites { get; }

    IObservable<TextOverlayState> TextOverlaysChanges { get; }

    IObservable<EventTagOperation> EventTagsChanges { get; }

    IObservable<TemplateOperation> TemplateChanges { get; }

    IObservable<PracticeSessionChangeRef> PracticeSessionChanges { get; }

    /// <summary>
    /// Emits arrays, so one notification can carry several watched entities.
    /// </summary>
    IObservable<ClipWatchedEntity[]> ClipWatchedChanges { get; }

    IObservable<EditorFolderState> EditorFolderChanges { get; }

    IObservable<ChatMessage> ChatMessageChanges { get; }

    /// <summary>
    /// Unlike the four internal observers, this one is public, so code outside the assembly can
    /// call it with chat messages.
    /// </summary>
    IObserver<ChatMessage> ChatMessageChangesObserver { get; }
}
