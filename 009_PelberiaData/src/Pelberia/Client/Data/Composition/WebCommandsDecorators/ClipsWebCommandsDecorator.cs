/*
 * Wraps clip commands with the Add-change guard, using two changes stores. Create, image slide and
 * reorder calls check the owning edit in the edit changes store, while update and flagging check
 * each clip's own id in the clip changes store. Delete passes through unchecked. Batch calls check
 * every item before the wrapped command runs, so a single pending Add aborts the batch.
 */
using System.IO;
using Pelberia.Data;
using Pelberia.Data.Commands;
using Pelberia.Data.Entities;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Editor;

namespace Pelberia.Client.Data.Composition.WebCommandsDecorators;

internal class ClipsWebCommandsDecorator(
    IDataClipsCommands decoratedCommands,
    IChangesStoreFactory changesStoreFactory)
    : BaseWebCommandsDecorator, IDataClipsCommands
{
    private readonly IDataClipsCommands _decoratedCommands = decoratedCommands;
    private readonly IChangesStore<CustomerEdit> _editsChangesStore = changesStoreFactory.CreateCustomerEditChangeStore();
    /// <summary>
    /// Clip ids are looked up in the store of clip changes.
    /// </summary>
    private readonly IChangesStore<EditorClipEntity> _clipsChangesStore = changesStoreFactory.CreateEditorClipChangeStore();
    
    public async Task Create(CustomerClipState clip)
    {
        // The clip is new, so the guard is on its parent edit: a clip cannot be created against an
        // edit whose Add is still pending.
        await ThrowIfHasAddChange(_editsChangesStore, clip.Data.CustomerClip.Edit.Id);
        await _decoratedCommands.Create(clip);
    }

    public async Task Create(IEnumerable<CustomerClipState> clips)
    {
        foreach (var c in clips)
        {
            await ThrowIfHasAddChange(_editsChangesStore, c.Data.CustomerClip.Edit.Id);
        }
        await _decoratedCommands.Create(clips);
    }

    public async Task CreateImageSlide(CustomerClipState clip, string fullName, Stream imageData)
    {
        await ThrowIfHasAddChange(_editsChangesStore, clip.Data.CustomerClip.Edit.Id);
        await _decoratedCommands.CreateImageSlide(clip, fullName, imageData);
    }

    public async Task Update(IEnumerable<CustomerClipState> clips)
    {
        foreach (var c in clips)
        {
            await ThrowIfHasAddChange(_clipsChangesStore, c.Data.CustomerClip.Id);
        }
        await _decoratedCommands.Update(clips);
    }

    public async Task Reorder(string editId, IDictionary<string, uint> clipsOrder)
    {
        // Only the edit id is checked; the clip ids in clipsOrder are not looked up in any changes
        // store.
        await ThrowIfHasAddChange(_editsChangesStore, editId);
        await _decoratedCommands.Reorder(editId, clipsOrder);
    }

    public async Task SetIsFlagged(IEnumerable<CustomerClipState> clips, bool isFlagged)
    {
        foreach (var c in clips)
        {
            await ThrowIfHasAddChange(_clipsChangesStore, c.Data.CustomerClip.Id);
        }
        await _decoratedCommands.SetIsFlagged(clips, isFlagged);
    }

    public Task Delete(IEnumerable<string> clipIds) => _decoratedCommands.Delete(clipIds);
}
