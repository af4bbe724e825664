/*
 * Keeps a cache of editor folders for one content type in step with the stored folder documents,
 * and tracks which documents each folder lists in its Content. LoadEditorFolders must run first:
 * it reads folders through IDataProvider and fills the cache through the base class, and every
 * other method then reads folder states from FoldersCache. Changes are made to the cached
 * EditorFolderState objects in place and then written through IDataAggregator, so the cache and
 * the store hold the same state. A document that no folder lists counts as being in the root
 * folder.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using Serilog;
using Pelberia.Data;
using Pelberia.Data.Commands;
using Pelberia.Data.Queries;
using LanvaLix;
using LanvaLix.Editor;

namespace Pelberia.Editor.ViewModel.Panels.Folders
{
    public class EditorFolderService : FolderServiceBase
    {
        /// <summary>
        /// Used only to read folders when loading; every write goes through _dataAggregator.
        /// </summary>
        private readonly IDataProvider _dataProvider;
        private readonly IDataAggregator _dataAggregator;

        public EditorFolderService(IDataProvider dataProvider, IDataAggregator dataAggregator)
        {
            _dataProvider = dataProvider;
            _dataAggregator = dataAggregator;
        }

        /// <summary>
        /// A plain reference cast: it throws for a state of another type, gives null for null, and
        /// returns the same object the cache holds, so edits made through it change the cached
        /// state.
        /// </summary>
        private static EditorFolderState CastToEditorFolderState(IFolderState folderState)
        {
            return (EditorFolderState)folderState;
        }

        /// <summary>
        /// A folder whose parent id is set but is not among the loaded folders is placed under the
        /// root permanent folder instead. Example: loading A (no parent), B (parent A) and C
        /// (parent X, not loaded) gives valid ids {A, B} and invalid {C}, so C goes under the root.
        /// Only the direct parent is checked, so a child of C stays under C.
        /// </summary>
        protected async Task LoadEditorFolders(EditorFolderContentType contentType)
        {
            Log.Logger.Information("Loading LoadEditorFolders {contentType}", contentType);
            var editorFolders = (await _dataProvider.EditorFolders.GetByType(contentType)).ToList();
            var folderIds = editorFolders.Select(x => x.Id).ToImmutableHashSet();
            var validFolderIds = editorFolders
                .Where(x => string.IsNullOrWhiteSpace(x.ParentFolder?.Id) || folderIds.Contains(x.ParentFolder.Id))
                .Select(x => x.Id).ToImmutableHashSet();
            var invalidFolderIs = folderIds.Except(validFolderIds);
            var folderModels = CreateFolderModels(editorFolders, invalidFolderIs);
            LoadFoldersCache(folderModels);
        }

        /// <summary>
        /// The mapping is lazy and runs when LoadFoldersCache enumerates it; a blank parent id or
        /// an invalid folder gets the root permanent folder id, and any other folder keeps its
        /// stored parent id.
        /// </summary>
        private IEnumerable<FolderModel> CreateFolderModels(IEnumerable<EditorFolder> editorFolders, IImmutableSet<string> invalidFolderIs)
        {
            return editorFolders.Select(f =>
            {
                var parentId = string.IsNullOrWhiteSpace(f.ParentFolder?.Id) || invalidFolderIs.Contains(f.Id)
                    ? GetRootPermanentFolderId()
                    : f.ParentFolder.Id;
                return new FolderModel(f.Id, f.Order, f.Title, parentId, true, f.GetNewState());
            });
        }

        /// <summary>
        /// The folder is created in the store before AddFolder puts it in the cache, and the id
        /// AddFolder returns is passed back. Its order comes from GetNextOrder for parentId, and
        /// the model parent id is mapped by GetModelFolderId before
        /// DocumentRefFactory.CreateOrDefault turns it into a reference.
        /// </summary>
        protected async Task<string> AddEditorsFolder(string name, string parentId, EditorFolderContentType contentType)
        {
            var editorFolder = new EditorFolder
            {
                Title = name,
                ContentType = contentType,
                Order = GetNextOrder(parentId),
                ParentFolder = DocumentRefFactory.CreateOrDefault(GetModelFolderId(parentId))
            };
            var editorFolderState = editorFolder.GetNewState();
            await _dataAggregator.EditorFolders.Create(editorFolderState);
            return await AddFolder(editorFolderState, parentId);
        }

        protected override async Task SetParent(IFolderState folderState, string modelParentId)
        {
            var opinionFolderState = CastToEditorFolderState(folderState);
            await _dataAggregator.EditorFolders.SetParent(opinionFolderState, modelParentId);
        }

        protected override async Task Rename(IFolderState folderState, string newName)
        {
            var opinionFolderState = CastToEditorFolderState(folderState);
            // The title is changed on the cached state before the save is awaited, so the cache
            // shows the new name even if Update fails.
            opinionFolderState.Data.Title = newName;
            await _dataAggregator.EditorFolders.Update(opinionFolderState);
        }

        protected override async Task Delete(IFolderState folderState, string modelParentId)
        {
            var editorFolderState = CastToEditorFolderState(folderState);
            // Explicitly set content to null to avoid Mongo deleting content items!
            editorFolderState.Data.Content = null;
            // The cleared content is saved before the delete, so the stored document lists no
            // items when it is removed.
            await _dataAggregator.EditorFolders.Update(editorFolderState);
            await _dataAggregator.EditorFolders.Delete(editorFolderState);
        }

        protected bool HasContent(IFolderState folderState, DocumentRef documentRef)
        {
            var state = CastToEditorFolderState(folderState);
            var content = state.Data.Content;
            // Content may be null, and that counts as not containing the document.
            if (content is null) return false;
            return content.Any(x => x.Id == documentRef.Id);
        }

        protected bool IsInRootFolder(DocumentRef documentRef)
        {
            // True when no cached folder lists the document, which includes an empty cache because
            // All over an empty sequence is true; folders without a state or without content are
            // skipped.
            return FoldersCache.Items
                .Where(x => x.FolderState is not null)
                .Select(x => CastToEditorFolderState(x.FolderState))
                .Where(x => x.Data.Content is not null)
                .SelectMany(x => x.Data.Content)
                .All(x => x.Id != documentRef.Id);
        }

        protected async Task AddToContent(IFolderState folderState, string documentRefId)
        {
            var editorFolderState = CastToEditorFolderState(folderState);
            var documentRef = new DocumentRef(documentRefId);
            // Content is created on first use, because a folder can hold a null list.
            editorFolderState.Data.Content ??= new List<DocumentRef>();
            editorFolderState.Data.Content.Add(documentRef);
            await _dataAggregator.EditorFolders.Update(editorFolderState);
        }

        protected async Task AddToSameFolderAsOriginal(string documentRefId, string originalDocumentRefId)
        {
            // Every folder that lists the original is found, but the new id goes only into the
            // first of them; all found folders are then saved in one call. If no folder lists the
            // original, nothing changes and the copy stays in the root.
            var folderStates = FindFoldersWithContent(originalDocumentRefId);
            var editorFolderState = folderStates.FirstOrDefault();
            if (editorFolderState is not null)
            {
                editorFolderState.Data.Content.Add(new DocumentRef(documentRefId));
                await _dataAggregator.EditorFolders.Update(folderStates);
            }
        }

        /// <summary>
        /// Returns the cached state objects themselves, so a caller that changes them changes the
        /// cache.
        /// </summary>
        private List<EditorFolderState> FindFoldersWithContent(string originalDocumentRefId)
        {
            return FoldersCache.Items
                .Where(x => x.FolderState is not null)
                .Select(x => CastToEditorFolderState(x.FolderState))
                .Where(x => x.Data.Content is not null && x.Data.Content
                    .Any(c => c.Id == originalDocumentRefId)).ToList();
        }

        protected async Task<bool> DeleteFolder(string folderId, bool moveContentToParent)
        {
            // Returns false when the folder is not cached or has no state. Content is moved only
            // when this is asked for and the parent has a state. Otherwise, including when the
            // parent is not cached, the base DeleteFolder deletes the folder and its content is
            // given to no other folder.
            var lookup = FoldersCache.Lookup(folderId);
            if (!lookup.HasValue) return false;
            var folderModel = lookup.Value;
            if (folderModel.FolderState is null) return false;

            var parentId = folderModel.ParentId;
            var parentLookup = FoldersCache.Lookup(parentId);
            var parentFolderState = parentLookup.HasValue ? parentLookup.Value.FolderState : null;

            bool result;
            if (moveContentToParent && parentFolderState is not null)
            {
                result = await DeleteFolderAndMoveContentToParent(folderId, parentFolderState);
            }
            else
            {
                result = await DeleteFolder(folderId);
            }

            return result;
        }

        private async Task<bool> DeleteFolderAndMoveContentToParent(string folderId, IFolderState parentFolderState)
        {
            // Content of the folder and of every folder below it is gathered before the delete,
            // while their states are still read from the cache. Example: a folder listing [d1]
            // with a child listing [d2] gives [d1, d2] for the parent.
            var contentToMove = GetHierarchyStartingFrom(folderId)
                .Select(x => CastToEditorFolderState(x.FolderState))
                .Where(x => x.Data.Content is not null)
                .SelectMany(x => x.Data.Content)
                .ToList();

            var result = await DeleteFolder(folderId);
            // When the delete fails, the parent is left unchanged.
            if (!result) return false;

            var parentEditorFolderState = CastToEditorFolderState(parentFolderState);
            parentEditorFolderState.Data.Content ??= new List<DocumentRef>();
            parentEditorFolderState.Data.Content.AddRange(contentToMove);
            await _dataAggregator.EditorFolders.Update(parentEditorFolderState);
            return true;
        }

        /// <summary>
        /// Deletes the stored document of the descendant model that is passed in.
        /// </summary>
        protected override Task OnDeleteDescendant(FolderModel model)
        {
            var folderState = CastToEditorFolderState(model.FolderState);
            return _dataAggregator.EditorFolders.Delete(folderState);
        }

        /// <summary>
        /// Renumbers the siblings under parentId to 0..n-1 in their current order. Example: orders
        /// 0, 2 and 5 become 0, 1 and 2; the first model stays as it is in the cache, and the other
        /// two are replaced by copies with the new order. Every sibling that has a state gets its
        /// order set and is saved, changed or not, in a single Update after the cache edit.
        /// </summary>
        protected override async Task PersistSiblingOrdersAsync(string parentId)
        {
            var siblings = GetOrderedSiblings(parentId);
            if (siblings.Count == 0)
            {
                return;
            }

            var states = new List<EditorFolderState>();

            FoldersCache.Edit(updater =>
            {
                for (var index = 0; index < siblings.Count; index++)
                {
                    var model = siblings[index];
                    if (model.Order != index)
                    {
                        // The model is a record, so the new order goes into a copy that replaces
                        // the cached one; the copy keeps the same FolderState reference.
                        model = model with { Order = index };
                        updater.AddOrUpdate(model);
                    }

                    if (model.FolderState is not null)
                    {
                        var state = CastToEditorFolderState(model.FolderState);
                        state.Data.Order = index;
                        states.Add(state);
                    }
                }
            });

            // Nothing is saved when no sibling has a state.
            if (states.Count == 0)
            {
                return;
            }

            await _dataAggregator.EditorFolders.Update(states);
        }

        /// <summary>
        /// Returns false for null or no references. Each document is first removed from every
        /// folder that lists it, with one save per folder, and then all of them are added to the
        /// target. If toFolderState is null, the cast gives null and the documents end up in no
        /// folder, that is, in the root. Example: moving d1 from F1 to F2 saves F1 without d1, then
        /// saves F2 with d1 appended.
        /// </summary>
        protected async Task<bool> MoveContentsToFolder(IEnumerable<DocumentRef> docsRefs, IFolderState toFolderState)
        {
            if (docsRefs is null || !docsRefs.Any()) return false;
            foreach (var documentRef in docsRefs)
            {
                var folderStates = FindFoldersWithContent(documentRef.Id);
                foreach (var editorFolderState in folderStates)
                {
                    editorFolderState.Data.Content = editorFolderState.Data.Content
                        .Where(x => x.Id != documentRef.Id).ToList();
                    await _dataAggregator.EditorFolders.Update(editorFolderState);
                }
            }

            var opinionFolderState = CastToEditorFolderState(toFolderState);
            if (opinionFolderState is not null)
            {
                opinionFolderState.Data.Content ??= new List<DocumentRef>();
                opinionFolderState.Data.Content.AddRange(docsRefs);
                await _dataAggregator.EditorFolders.Update(opinionFolderState);
            }

            return true;
        }
    }
}
