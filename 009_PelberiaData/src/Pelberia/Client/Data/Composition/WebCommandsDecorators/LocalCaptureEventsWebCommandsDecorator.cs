/*
 * Holds two decorators that guard updates with the pending-Add check. One covers local capture
 * events, keyed by the event id in its changes store. The other covers text overlays, keyed by the
 * overlay's Data id. Creation, overlay deletion and adding an image overlay pass straight through
 * to the wrapped commands.
 */
using Pelberia.Data;
using Pelberia.Data.Commands;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Editor;

namespace Pelberia.Client.Data.Composition.WebCommandsDecorators;

internal class LocalCaptureEventsWebCommandsDecorator(
    IDataLocalCaptureEventsCommands decoratedCommands,
    IChangesStoreFactory changesStoreFactory)
    : BaseWebCommandsDecorator, IDataLocalCaptureEventsCommands
{
    private readonly IDataLocalCaptureEventsCommands _decoratedCommands = decoratedCommands;
    private readonly IChangesStore<LocalCaptureEvent> _localCaptureEventTagsChangeStore = changesStoreFactory.CreateLocalCaptureEventChangesStore();

    public Task Create(LocalCaptureEvent localCaptureEvent) => _decoratedCommands.Create(localCaptureEvent);

    public Task Create(IEnumerable<LocalCaptureEvent> localCaptureEvents) => _decoratedCommands.Create(localCaptureEvents);

    public async Task Update(LocalCaptureEvent localCaptureEvent)
    {
        await ThrowIfHasAddChange(_localCaptureEventTagsChangeStore, localCaptureEvent.Id);
        await _decoratedCommands.Update(localCaptureEvent);
    }
}

/// <summary>
/// Text overlay commands receive states, but the changes store is typed to TextOverlay, so the
/// check uses the Data id.
/// </summary>
internal class TextOverlaysWebCommandsDecorator(
    ITextOverlaysCommands decoratedCommands,
    IChangesStoreFactory changesStoreFactory)
    : BaseWebCommandsDecorator, ITextOverlaysCommands
{
    private readonly ITextOverlaysCommands _decoratedCommands = decoratedCommands;
    private readonly IChangesStore<TextOverlay> _textOverlayChangesStore = changesStoreFactory.CreateTextOverlayChangesStore();

    public Task Create(TextOverlayState textOverlay) => _decoratedCommands.Create(textOverlay);

    public Task Create(IEnumerable<TextOverlayState> textOverlays) => _decoratedCommands.Create(textOverlays);

    public async Task Update(TextOverlayState textOverlay)
    {
        await ThrowIfHasAddChange(_textOverlayChangesStore, textOverlay.Data.Id);
        await _decoratedCommands.Update(textOverlay);
    }

    public Task Delete(string id) => _decoratedCommands.Delete(id);

    /// <summary>
    /// Image overlays are added without any check against a changes store.
    /// </summary>
    public Task AddImage(Pelberia.Data.Entities.ImageOverlayEntity imageOverlay) => _decoratedCommands.AddImage(imageOverlay);
}
