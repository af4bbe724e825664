/*
 * Keeps an in-memory, thread-safe cache of edit and clip display info (title, sport id, order,
 * availability) keyed by id, plus maps linking each edit to its clips and each clip back to its
 * edit. Four change streams from the aggregator feed the handlers. The handlers rebuild info
 * records, store them and push a ThreadInfoChange through ThreadInfoChanges for each affected
 * edit/clip pair. Callers can also read entries directly, or ask RequestThreadInfo to fill gaps
 * from the local data provider and announce the result. Load seeds edits only; clips enter the
 * cache through fetches or clip events.
 */
using System.Collections.Concurrent;
using ReactiveUI;
using System.Reactive.Subjects;
using Pelberia.Data;
using Pelberia.Data.Commands;
using Pelberia.Editor.Services;
using Pelberia.Data.Queries;
using LanvaLix.Editor;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.Services.Messaging;

public class EditAndClipInfoCache : ServiceBase, IEditAndClipInfoCache
{
    private readonly IDataProvider _dataProvider;
    
    /// <summary>
    /// Edit info by edit id; deleted or missing edits stay here as EditInfo.Unavailable instead of
    /// being removed.
    /// </summary>
    private readonly ConcurrentDictionary<string, EditInfo> _editInfoDictionary = new();
    private readonly ConcurrentDictionary<string, ClipInfo> _clipInfoDictionary = new();
    /// <summary>
    /// Clip ids per edit id, used to find which edit/clip pairs to announce when an edit changes or
    /// is deleted.
    /// </summary>
    private readonly ConcurrentDictionary<string, ConcurrentBag<string>> _clipsByEditDictionary = new();
    /// <summary>
    /// Reverse link from clip id to the last edit it was stored under; a clip delete carries only
    /// clip ids and finds its edit through this map.
    /// </summary>
    private readonly ConcurrentDictionary<string, string> _editByClipDictionary = new();

    private readonly Subject<ThreadInfoChange> _threadInfoChangesSubject = new();

    public EditAndClipInfoCache(IDataProvider dataProvider, IDataAggregator dataAggregator)
    {
        _dataProvider = dataProvider;

        // The subscriptions live in the inherited Disposables, so they end when the service is
        // disposed.
        dataAggregator.EditChanges.Subscribe(HandleEditChanges).DisposeWith(Disposables);
        dataAggregator.EditArrangementChanges.Subscribe(HandleEditArrangementChanges).DisposeWith(Disposables);
        dataAggregator.ClipChanges.Subscribe(HandleClipChanges).DisposeWith(Disposables);
        dataAggregator.ClipArrangementChanges.Subscribe(HandleClipArrangementChanges).DisposeWith(Disposables);
    }
    
    public IObservable<ThreadInfoChange> ThreadInfoChanges => _threadInfoChangesSubject;

    /// <summary>
    /// Empties all four maps but keeps the subscriptions and emits no change events.
    /// </summary>
    public void Clear()
    {
        _editInfoDictionary.Clear();
        _clipInfoDictionary.Clear();
        _clipsByEditDictionary.Clear();
        _editByClipDictionary.Clear();
    }

    public async Task Load()
    {
        foreach (var edit in await _dataProvider.Edits.Local.GetAll())
        {
            // GetOrAdd leaves an existing entry alone, so info that arrived through events before
            // Load finished is not overwritten by the stored copy.
            _editInfoDictionary.GetOrAdd(edit.Data.Id,
                _ => CreateEditInfo(edit.Data));
        }
    }

    /// <summary>
    /// Reads only what is cached: returns false unless both the edit and the clip have entries, and
    /// never fetches.
    /// </summary>
    public bool TryGetThreadSubjectInfo(ThreadKey threadKey, out ThreadSubjectInfo threadSubjectInfo)
    {
        var hasMatchingEditInfo = TryGetEditInfo(threadKey.EditId, out var editInfo);
        var hasMatchingClipInfo = TryGetClipInfo(threadKey.ClipId, out var clipInfo);

        if (hasMatchingEditInfo && hasMatchingClipInfo)
        {
            threadSubjectInfo = new ThreadSubjectInfo(editInfo, clipInfo);
            return true;
        }
        
        threadSubjectInfo = null;
        return false;
    }

    public bool TryGetEditInfo(string editId, out EditInfo editInfo)
    {
        return _editInfoDictionary.TryGetValue(editId, out editInfo);
    }
    
    public async Task EnsureEditInfo(string editId)
    {
        if (TryGetEditInfo(editId, out _))
            return;

        // The key has no clip id, so only the edit is fetched and stored, and no change is
        // published.
        await FetchEditInfo(new ThreadKey(editId, null));
    }

    /// <summary>
    /// Missing halves are loaded from the local store, and a change is published even when both
    /// halves were already cached.
    /// </summary>
    public async Task RequestThreadInfo(ThreadKey threadKey)
    {
        if (!TryGetEditInfo(threadKey.EditId, out var editInfo))
        {
            editInfo = await FetchEditInfo(threadKey);
        }

        if (!TryGetClipInfo(threadKey.ClipId, out var clipInfo))
        {
            clipInfo = await FetchClipInfo(threadKey);
        }
        
        NotifySubjectInfoChanges(threadKey, new ThreadSubjectInfo(editInfo, clipInfo));
    }
    
    private async Task<EditInfo> FetchEditInfo(ThreadKey threadKey)
    {
        var editState = await _dataProvider.Edits.Local.Get(threadKey.EditId);
        // A missing state, or a state without data, is cached as EditInfo.Unavailable, so later
        // lookups hit the cache instead of querying again.
        var editInfo = editState?.Data == null ? EditInfo.Unavailable : CreateEditInfo(editState.Data);
        InternalSetEditInfo(threadKey.EditId, editInfo);
        return editInfo;
    }
    
    private async Task<ClipInfo> FetchClipInfo(ThreadKey threadKey)
    {
        var clipState = await _dataProvider.Clips.Local.GetClip(threadKey.ClipId);
        var clipInfo = clipState == null ? ClipInfo.Unavailable : CreateClipInfo(clipState);
        // Storing under the key's edit id also links the clip into that edit's bag and into the
        // reverse map.
        InternalSetClipInfo(threadKey.EditId, threadKey.ClipId, clipInfo);
        return clipInfo;
    }

    internal void HandleEditChanges(CustomerEditState edit)
    {
        var editId = edit.Data.Id;
        if (editId == null)
            return;
        
        var hasExisting = TryGetEditInfo(editId, out var existing);
        var editInfo = CreateEditInfo(edit.Data);
        // Records compare by value, so a cached ("Cup", "s1", true) against a new ("Cup", "s1",
        // true) counts as unchanged and returns here without an event.
        if (hasExisting && existing == editInfo)
            return;
        
        InternalSetEditInfo(editId, editInfo);

        _clipsByEditDictionary.TryGetValue(editId, out var clipsInEdit);
        // An edit with no known clips is updated silently, because subscribers only hear about
        // edit/clip pairs.
        if (clipsInEdit is not { Count: > 0 })
            return;

        foreach (var clipId in clipsInEdit)
        {
            var threadKey = new ThreadKey(editId, clipId);
            // Clip ids in the bag that have no cached info are skipped.
            if (TryGetClipInfo(clipId, out var clipInfo))
            {
                NotifySubjectInfoChanges(threadKey, new ThreadSubjectInfo(editInfo, clipInfo));
            }
        }
    }

    internal void HandleEditArrangementChanges(CustomerEditOperation operation)
    {
        switch (operation.Action)
        {
            case CustomerEditOperation.OperationState.CreateOrUpdate:
                // Created or updated edits are stored without publishing anything.
                foreach (var edit in operation.Edits)
                {
                    var editId = edit.Data.Id;
                    var editInfo = CreateEditInfo(edit.Data);
                    InternalSetEditInfo(editId, editInfo);
                }
                break;
            case CustomerEditOperation.OperationState.Delete:
                foreach (var editId in operation.EditIds)
                {
                    var editInfo = EditInfo.Unavailable;
                    InternalSetEditInfo(editId, editInfo);

                    // GetOrAdd leaves an empty bag for an edit with no known clips, so the loop
                    // below runs zero times.
                    var clipsInEdit = _clipsByEditDictionary.GetOrAdd(editId, _ => []);
                    foreach (var clipId in clipsInEdit)
                    {
                        // Each clip of a deleted edit is announced with both halves unavailable,
                        // although the clip entries themselves stay cached.
                        NotifySubjectInfoChanges(new ThreadKey(editId, clipId),
                            new ThreadSubjectInfo(EditInfo.Unavailable, ClipInfo.Unavailable));
                    }

                    // A final event with a null clip id and null clip info announces the edit
                    // itself.
                    NotifySubjectInfoChanges(new ThreadKey(editId, null),
                        new ThreadSubjectInfo(editInfo, null));
                }
                break;
        }
    }

    internal void HandleClipChanges(CustomerClipState clip)
    {
        var editId = clip.Data.CustomerClip.Edit.Id;
        var clipId = clip.Data.CustomerClip.Id;
        // Clips lacking either id are ignored, since both ids are needed for the maps and the
        // thread key.
        if (editId == null || clipId == null)
            return;
        
        var clipInfo = CreateClipInfo(clip.Data.CustomerClip);
        var hasExisting = TryGetClipInfo(clipId, out var existing);
        if (hasExisting && existing == clipInfo)
            return;
        
        InternalSetClipInfo(editId,  clipId, clipInfo);
        
        // The change is announced even when the edit is not cached, in which case the clip is
        // paired with EditInfo.Unavailable.
        var editInfo = TryGetEditInfo(editId, out var e) ? e : EditInfo.Unavailable;
        NotifySubjectInfoChanges(new ThreadKey(editId, clipId), new ThreadSubjectInfo(editInfo, clipInfo));
    }

    internal void HandleClipArrangementChanges(CustomerClipOperation x)
    {
        switch (x.Action)
        {
            case CustomerClipOperation.OperationState.CreateOrUpdate:
                var editIdForClips = x.EditId;
                if (editIdForClips == null)
                    return;

                // Clip creations for an edit that is not cached are dropped entirely, without
                // storing any clip.
                if (!TryGetEditInfo(editIdForClips, out var editInfo))
                    return;
                
                foreach (var clip in x.Clips)
                {
                    var clipId = clip.Data.CustomerClip.Id;
                    var clipInfo = CreateClipInfo(clip.Data.CustomerClip);
                    InternalSetClipInfo(editIdForClips, clipId, clipInfo);

                    NotifySubjectInfoChanges(new ThreadKey(editIdForClips, clipId), new ThreadSubjectInfo(editInfo, clipInfo));
                }
                break;
            
            case CustomerClipOperation.OperationState.Delete:
                foreach (var clipId in x.ClipIds)
                {
                    // Clip ids that were never stored have no reverse entry and are skipped; known
                    // clips are marked unavailable but remain in their edit's bag.
                    if (_editByClipDictionary.TryGetValue(clipId, out var editIdForClip))
                    {
                        InternalSetClipInfo(editIdForClip, clipId, ClipInfo.Unavailable);

                        NotifySubjectInfoChanges(new ThreadKey(editIdForClip, clipId),
                            new ThreadSubjectInfo(EditInfo.Unavailable, ClipInfo.Unavailable));
                    }
                }
                break;
            
            case CustomerClipOperation.OperationState.Order:
                var editIdForArrangement = x.EditId;
                if (editIdForArrangement == null)
                    return;

                // Reorders for an edit that is not cached are ignored.
                if (!TryGetEditInfo(editIdForArrangement, out var editInfoForArrangement))
                    return;
                
                foreach (var (clipId, order) in x.Order)
                {
                    if (TryGetClipInfo(clipId, out var existingClipInfo))
                    {
                        // Only cached clips whose order actually differs are updated: with a
                        // cached Order of 2, an incoming 2 does nothing, while an incoming 3
                        // builds a new record and publishes it.
                        if (existingClipInfo.Order != (int)order)
                        {
                            // The with expression copies the record and changes only Order, so the
                            // title and availability carry over.
                            var newClipInfo = existingClipInfo with {
                                Order = (int)order
                            };

                            InternalSetClipInfo(editIdForArrangement, clipId, newClipInfo);

                            NotifySubjectInfoChanges(new ThreadKey(editIdForArrangement, clipId),
                                new ThreadSubjectInfo(editInfoForArrangement, newClipInfo));
                        }
                    }
                }
                break;
        }
    }

    internal void NotifySubjectInfoChanges(ThreadKey threadKey, ThreadSubjectInfo? subjectInfo)
    {
        var args = new ThreadInfoChange(threadKey, subjectInfo);
        // Rx subjects call their observers synchronously, so subscribers run on the handler's
        // thread before this returns.
        _threadInfoChangesSubject.OnNext(args);
    }

    internal void InternalSetEditInfo(string editId, EditInfo editInfo)
    {
        _editInfoDictionary[editId] = editInfo;
    }

    /// <summary>
    /// A clip re-set under another edit stays in the old edit's bag. A clip already in the
    /// edit's bag is not added again.
    /// </summary>
    internal void InternalSetClipInfo(string editId, string clipId, ClipInfo clipInfo)
    {
        var clipsInEdit = _clipsByEditDictionary.GetOrAdd(editId, _ => []);
        if (!clipsInEdit.Contains(clipId))
            clipsInEdit.Add(clipId);
        // The reverse map always points at the edit from the latest call.
        _editByClipDictionary[clipId] = editId;
        _clipInfoDictionary[clipId] = clipInfo;
    }

    private bool TryGetClipInfo(string clipId, out ClipInfo clipInfo)
    {
        return _clipInfoDictionary.TryGetValue(clipId, out clipInfo);
    }

    private static EditInfo CreateEditInfo(CustomerEdit edit) =>
        new(Title: edit.Title, 
            SportId: edit.Sport?.Id ?? "570aaedc46c5d11de0f8c0bc",
            IsAvailable: true);
    
    private static ClipInfo CreateClipInfo(LanvaLix.Editor.CustomerClip clip) =>
        new(Title: clip.Title,
            Order: clip.Order,
            IsAvailable: true);
    
}
