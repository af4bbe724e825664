/*
 * Writes clip commands to three local permanent stores: clips, slide data and per-edit clip order.
 * Before each clip write, the clip state's Data is wrapped in an EditorClipEntity.
 * CreateImageSlide stores the slide and then the clip. SetIsFlagged changes the given clip states
 * in place before it writes them.
 */
using Pelberia.Data.Commands;
using Pelberia.Data.Entities;
using Pelberia.Data.OfflineSupport;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Pelberia.Data.Local.Commands;

public class LocalClipsCommands : IDataClipsCommands
{
    private readonly IPermanentStore<SlideDataEntity> _slideStore;
    private readonly IPermanentStore<EditorClipEntity> _clipsStore;
    private readonly IPermanentStore<ClipsOrderEntity> _clipsOderStore;

    public LocalClipsCommands(IPermanentStoreFactory permanentStoreFactory)
    {
        _slideStore = permanentStoreFactory.CreateSlideDataStore();
        _clipsStore = permanentStoreFactory.CreateEditorClipStore();
        _clipsOderStore = permanentStoreFactory.CreateClipsOrderStore();
    }

    /// <summary>
    /// The returned task is the clip write itself, so it completes when the write does and a failed
    /// write reaches the caller.
    /// </summary>
    public Task Create(CustomerClipState clip)
    {
        return _clipsStore.Refresh(new EditorClipEntity(clip.Data));
    }

    /// <summary>
    /// Clips are handled one at a time. Each Create is awaited, so this loop waits for every
    /// write.
    /// </summary>
    public async Task Create(IEnumerable<CustomerClipState> clips)
    {
        foreach (var clip in clips)
        {
            await Create(clip);
        }
    }

    /// <summary>
    /// The whole image stream is read into memory first. The slide is stored under the clip's
    /// SlideID, and the clip write starts only after the slide write completes, so a failed slide
    /// write means the clip is not created.
    /// </summary>
    public async Task CreateImageSlide(CustomerClipState clip, string fullName, Stream imageData)
    {
        var slideId = clip.Data.CustomerClip.SlideID;

        var bytes = await imageData.ReadBytes();
        await _slideStore.Refresh(new SlideDataEntity(slideId, bytes, clip.Data, fullName));
        await Create(clip);
    }

    public Task Update(IEnumerable<CustomerClipState> clips)
    {
        // All clips go to the store in a single Refresh call, and ToArray runs the projection once
        // before the write.
        return _clipsStore.Refresh(clips.Select(c => new EditorClipEntity(c.Data)).ToArray());
    }

    public Task Delete(IEnumerable<string> clipIds)
    {
        return _clipsStore.Remove(clipIds);
    }

    public Task Reorder(string editId, IDictionary<string, uint> clipsOrder)
    {
        // The whole order dictionary for editId is stored as one ClipsOrderEntity, and it replaces
        // whatever the store does with the previous entity for that edit.
        return _clipsOderStore.Refresh(new ClipsOrderEntity { EditId = editId, ClipsOrder = clipsOrder });
    }

    public Task SetIsFlagged(IEnumerable<CustomerClipState> clips, bool isFlagged)
    {
        foreach (var item in clips)
        {
            // This mutates the caller's clip objects, so they carry the new flag even if the store
            // write that follows fails.
            item.Data.CustomerClip.IsFlagged = isFlagged;
        }

        return _clipsStore.Refresh(clips.Select(c => new EditorClipEntity(c.Data)).ToArray());
    }
}
