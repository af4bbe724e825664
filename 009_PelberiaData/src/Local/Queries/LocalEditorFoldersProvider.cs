/*
 * Reads editor folders from a local permanent store for offline use. Single folders are fetched by
 * key, while lists come from a store query and are then sorted in memory by Updated, newest first.
 */
using Pelberia.Data.Local.Storage;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.Queries;
using LanvaLix.Editor;

namespace Pelberia.Data.Local.Queries;

public class LocalEditorFoldersProvider : IDataEditorFoldersProvider
    {
        private readonly IPermanentStore<EditorFolder> _editorFoldersStore;
        public LocalEditorFoldersProvider(IPermanentStoreFactory permanentStoreFactory)
        {
            _editorFoldersStore = permanentStoreFactory.CreateEditorFolderStore();
            
        }

        public async Task<EditorFolder> Get(string folderId, CancellationToken cancellation = default)
        {
            cancellation.ThrowIfCancellationRequested();

            // Returns whatever the store yields for the key, with no further handling here.
            var folder = await _editorFoldersStore.GetAsync<string>(folderId, cancellation).ConfigureAwait(false);
            return folder;
        }
        public async Task<IEnumerable<EditorFolder>> GetAll(CancellationToken cancellation = default)
        {
            // A null predicate asks the store for every folder. Unlike the other methods, this one
            // does not check cancellation before querying.
            var editorFolders = await _editorFoldersStore.QueryAsync(predicate: null, cancellation);
            var sortedEditorFolders = editorFolders.OrderByDescending(edf => edf.Updated);
            return sortedEditorFolders;
        }

        public async Task<IEnumerable<EditorFolder>> GetByType(EditorFolderContentType contentType, CancellationToken cancellation = default)
        {
            cancellation.ThrowIfCancellationRequested();

            var queryBuilder = new ExpressionBuilder<EditorFolder>()
              .When(contentType, c => ((int)c.ContentType) == ((int)contentType));

            var editorFolders = await _editorFoldersStore.QueryAsync(queryBuilder.Build(), cancellation).ConfigureAwait(false);
            var sortedEditorFolders = editorFolders.OrderByDescending(eF => eF.Updated);
            return sortedEditorFolders;
        }
    }
