/*
 * Serves editor folders by running each query through the flow object with four delegates: a local
 * fetch, a web fetch, a store update and a merge step. The merge step reads recorded changes
 * through the changes filter inside the offline TryQuery and overlays them on the result. A failed
 * change read is only logged, and the unmerged result is returned. The permanent store and the
 * changes filter are created once in the constructor and shared by all queries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Client.Data.Composition.OfflineSupport.Helpers;
using Pelberia.Data.Local;
using Pelberia.Data.Local.Storage;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.Queries;
using LanvaLix.Editor;

namespace Pelberia.Data.Composition.OfflineSupport;

internal class EditorFoldersProvider : IDataEditorFoldersProvider
{
    private readonly IDataEditorFoldersProvider _localEditorFolders;
    private readonly IDataEditorFoldersProvider _webEditorFolders;
    private readonly IPermanentStore<EditorFolder> _editorFoldersStore;
    private readonly IChangesFilter<EditorFolder> _changesFilter;
    private readonly IOffline _offline;
    private readonly IFlow _flow;

    public EditorFoldersProvider(
        IDataEditorFoldersProvider localEditorFolders,
        IDataEditorFoldersProvider webEditorFolders,
        IPermanentStoreFactory permanentStoreFactory,
        IChangesStoreFactory changesStoreFactory,
        IFlow flow,
        IOffline offline)
    {
        _localEditorFolders = localEditorFolders;
        _webEditorFolders = webEditorFolders;
        _offline = offline ?? throw new ArgumentNullException(nameof(offline));
        _flow = flow ?? throw new ArgumentNullException(nameof(flow));
        _editorFoldersStore = permanentStoreFactory.CreateEditorFolderStore();
        var editorFolderChangeStore = changesStoreFactory.CreateEditorFolderChangeStore();
        // The filter wraps the change store, so every merge step reads recorded editor folder
        // changes through it.
        _changesFilter = ChangesFilterFactory.CreateEditorFolderChangesFilter(editorFolderChangeStore);
    }

    public Task<EditorFolder> Get(string folderId, CancellationToken cancellation = default)
    {
        // The store delegate calls Refresh with the online result of the single folder and the
        // caller's outer cancellation token, not the token handed to the fetch delegates.
        return _flow.ProcessQuery(
            async folderCancellation => await _localEditorFolders.Get(folderId, folderCancellation).ConfigureAwait(false),
            async folderCancellation => await _webEditorFolders.Get(folderId, folderCancellation).ConfigureAwait(false),
            folder => _editorFoldersStore.Refresh(folder.OnlineResult.Result, cancellation),
            async context =>
            {
                var folder = context.Result;

                var changesAttempt = await _offline.TryQuery(
                    async () => await _changesFilter.Get(folderId).ConfigureAwait(false)).ConfigureAwait(false);

                // A failed change read does not fail the query; the folder read from the sources
                // is still returned.
                if (!changesAttempt.Success)
                {
                    Logger.Warning(changesAttempt.Error, $"Failed to apply changes for FolderId: '{folderId}'");
                }

                // Changes are merged only when the read succeeded and returned at least one entry;
                // otherwise the folder is returned as fetched.
                if (changesAttempt is { Success: true, Result: not null } && changesAttempt.Result.Any())
                {
                    var resultFolder = MergingStrategies.ApplyChanges(folder, changesAttempt.Result);
                    folder = resultFolder;
                }

                return folder;
            },
            cancellation);
    }

    public Task<IEnumerable<EditorFolder>> GetAll(CancellationToken cancellation = default)
    {
        // GetAll and GetByType update the store through OfflineUpdate with the whole list, where
        // Get uses Refresh.
        return _flow.ProcessQuery(
            async foldersCancellation => await _localEditorFolders.GetAll(foldersCancellation).ConfigureAwait(false),
            async foldersCancellation => await _webEditorFolders.GetAll(foldersCancellation).ConfigureAwait(false),
            folders => _editorFoldersStore.OfflineUpdate(folders, cancellation),
            async context => await ApplyChanges(context.Result).ConfigureAwait(false), cancellation);
    }

    public Task<IEnumerable<EditorFolder>> GetByType(
        EditorFolderContentType contentType,
        CancellationToken cancellation = default)
    {
        return _flow.ProcessQuery(
            async foldersCancellation => await _localEditorFolders.GetByType(contentType, foldersCancellation).ConfigureAwait(false),
            async foldersCancellation => await _webEditorFolders.GetByType(contentType, foldersCancellation).ConfigureAwait(false),
            folders => _editorFoldersStore.OfflineUpdate(folders, cancellation),
            async context => await ApplyChangesForType(contentType, context.Result).ConfigureAwait(false), cancellation);
    }

    private async Task<IEnumerable<EditorFolder>> ApplyChanges(IEnumerable<EditorFolder> folders)
    {
        // Keying by Id lets the changes be matched to folders; two folders with the same Id make
        // ToDictionary throw ArgumentException before any change is read.
        var foldersDictionary = folders.ToDictionary(f => f.Id);
        // Only change entries flagged HasChanges are read.
        var attempt = await _offline.TryQuery(async () => await _changesFilter.GetAll(g => g.HasChanges));

        if (!attempt.Success)
        {
            Logger.Warning(attempt.Error, "Failed to apply folders changes");
        }

        if (attempt is { Success: true, Result: not null } && attempt.Result.Any())
        {
            // The result is the dictionary's values after the changes are applied, not the
            // original sequence.
            return foldersDictionary.ApplyChanges(attempt.Result).Values;
        }

        return folders;
    }

    private async Task<IEnumerable<EditorFolder>> ApplyChangesForType(
        EditorFolderContentType contentType,
        IEnumerable<EditorFolder> folders)
    {
        var foldersDictionary = folders.ToDictionary(f => f.Id);

        // Deleted entries pass the filter without a type check, while other entries need a last
        // state whose ContentType equals the requested type. For example, an undeleted change
        // whose last state has another content type is left out.
        var attempt = await _offline.TryQuery(
            async () => await _changesFilter.GetAll(g =>
                    g.HasChanges && (g.IsDeleted || g.GetEntityLastState() is { } folder && folder.ContentType == contentType)));

        if (!attempt.Success)
        {
            Logger.Warning(attempt.Error, $"Failed to apply folders changes for type {contentType}");
        }

        if (attempt is { Success: true, Result: not null } && attempt.Result.Any())
        {
            return foldersDictionary.ApplyChanges(attempt.Result).Values;
        }

        return folders;
    }
}
