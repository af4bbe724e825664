/*
 * Serves edits folders by passing local and web lookups to a flow object, together with a step
 * that refreshes the permanent folder store from the online result and a step that overlays
 * pending offline changes read through a changes filter. Get and GetAll follow the same shape:
 * offline task, online task, store refresh, then merge. When reading the changes fails, a warning
 * is logged and the unmerged result is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Data.Local;
using Pelberia.Data.Local.Storage;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.Queries;
using Pelberia.Data.Utils;
using LanvaLix.Editor;

namespace Pelberia.Data.Composition.OfflineSupport;

internal class EditsFoldersProvider : IDataEditsFoldersProvider
{
    private readonly IDataEditsFoldersProvider _localEdits;
    private readonly IDataEditsFoldersProvider _webEdits;
    private readonly IPermanentStore<EditsFolder> _editsFoldersStore;
    private readonly IChangesFilter<EditsFolder> _changesFilter;
    private readonly IOffline _offline;
    private readonly IFlow _flow;

    public EditsFoldersProvider(
        IDataEditsFoldersProvider localEdits,
        IDataEditsFoldersProvider webEdits,
        IPermanentStoreFactory permanentStoreFactory,
        IChangesStoreFactory changesStoreFactory,
        IFlow flow,
        IOffline offline)
    {
        _localEdits = localEdits;
        _webEdits = webEdits;
        
        _offline = offline ?? throw new ArgumentNullException(nameof(offline));
        _flow = flow ?? throw new ArgumentNullException(nameof(flow));

        // The folder store and the changes filter are built once here and shared by every query on
        // this instance.
        _editsFoldersStore = permanentStoreFactory.CreateEditsFolderStore();
        var editsFolderChangesStore = changesStoreFactory.CreateEditsFolderChangeStore();
        _changesFilter = ChangesFilterFactory.CreateEditsFolderChangesFilter(editsFolderChangesStore);
    }

    public Task<EditsFolder> Get(string folderId, CancellationToken cancellation = default)
    {
        return _flow.ProcessQuery(
            offlineTsk: async editCancellation => await _localEdits.Get(folderId, editCancellation).ConfigureAwait(false),
            onlineTsk: async editCancellation => await _webEdits.Get(folderId, editCancellation).ConfigureAwait(false),
            offlineUpdate: _edit => _editsFoldersStore.Refresh(_edit.OnlineResult.Result, cancellation),
            mergeOfflineChanges: async _context =>
            {
                var edit = _context.Result;
                // The changes lookup runs through the offline helper, which returns a success flag
                // and error instead of passing the failure to this code. On failure, the flow's
                // result is returned unchanged.
                var changesAttempt = await _offline.TryQuery(
                        query: async () => await _changesFilter.Get(folderId).ConfigureAwait(false))
                    .ConfigureAwait(false);
                if (!changesAttempt.Success)
                {
                    Logger.Warning(changesAttempt.Error, $"Failed to apply changes for EditId: '{folderId}'");
                }

                // A null or empty change list leaves the folder as it is. Only a non-empty list is
                // merged onto it.
                if (changesAttempt.Success && changesAttempt.Result != null && changesAttempt.Result.Any())
                {
                    var mergedEdit = MergingStrategies.ApplyChanges(edit, changesAttempt.Result);
                    edit = mergedEdit;
                }
                
                return edit;
            },
            cancellation
        );
    }

    public Task<IEnumerable<EditsFolder>> GetAll(CancellationToken cancellation = default)
    {
        return _flow.ProcessQuery(
            offlineTsk: async editsCancellation => await _localEdits.GetAll(editsCancellation).ConfigureAwait(false),
            onlineTsk: async editsCancellation => await _webEdits.GetAll(editsCancellation).ConfigureAwait(false),
            offlineUpdate: edits => _editsFoldersStore.Refresh(edits.OnlineResult.Result, cancellation),
            mergeOfflineChanges: async context => { return await ApplyChanges(context.Result).ConfigureAwait(false); },
            cancellation
        );
    }

    private async Task<IEnumerable<EditsFolder>> ApplyChanges(IEnumerable<EditsFolder> folders)
    {
        // Folders are keyed by Id, and the last entry wins for duplicates: ids A, A, B give a
        // dictionary holding the second A and B.
        var foldersDictionary = folders.GroupBy(f => f.Id).ToDictionary(g => g.Key, g => g.Last());
        var changesAttempt = await _offline.TryQuery(
                query: async () => await _changesFilter.GetAll(g => g.HasChanges));
        
        if (!changesAttempt.Success)
        {
            Logger.Warning(changesAttempt.Error, $"Failed to apply folders changes");
        }

        if (changesAttempt.Success && changesAttempt.Result != null && changesAttempt.Result.Any())
        {
            var mergedFolders = MergingStrategies.ApplyChanges(foldersDictionary, changesAttempt.Result);
            // After a merge the deduplicated dictionary values are returned. Otherwise the
            // original sequence comes back, duplicates included.
            return mergedFolders.Values;
        }

        return folders;
    }
}
