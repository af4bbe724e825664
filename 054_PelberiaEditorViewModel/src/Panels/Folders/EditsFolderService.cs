/*
 * Exposes the editor folder logic for customer edits: it picks the folder content type from the
 * edit type and passes edits on as document references. Each public method wraps a protected
 * method of EditorFolderService, so the same cache rules apply, and LoadEditsFolders must run
 * before any other method can find a folder.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelberia.Data;
using Pelberia.Data.Commands;
using Pelberia.Data.Queries;
using LanvaLix;
using LanvaLix.Editor;

namespace Pelberia.Editor.ViewModel.Panels.Folders
{
    /// <summary>
    /// Handles the edits folders
    /// </summary>
    public class EditsFolderService : EditorFolderService, IEditsFolderService
    {
        public EditsFolderService(IDataProvider dataProvider, IDataAggregator dataAggregator) : base(dataProvider, dataAggregator)
        {
        }
        
        public async Task LoadEditsFolders(EditType editType)
        {
            await LoadEditorFolders(GetContentTypeForEditType(editType));
        }

        public Task<string> AddEditsFolder(string name, string parentId, EditType editType)
        {
            return AddEditorsFolder(name, parentId, GetContentTypeForEditType(editType));
        }

        public async Task<bool> MoveEditsToFolder(IEnumerable<CustomerEditState> edits, string toFolderId)
        {
            // Despite its name, the folder looked up here is the target, and the method returns
            // false when it is not cached. A cached folder without a state still goes through, and
            // in that case the edits are only taken out of their current folders.
            var fromFolder = FoldersCache.Lookup(toFolderId);
            if (!fromFolder.HasValue) return false;
            return await MoveContentsToFolder(edits.Select(x => x.AsDocumentRef()), fromFolder.Value.FolderState);
        }

        public bool IsEditInFolder(CustomerEditState customerEditState, string folderId)
        {
            var fromFolder = FoldersCache.Lookup(folderId);
            if (!fromFolder.HasValue) return false;
            // False for an unknown folder or for one without a state.
            if (fromFolder.Value.FolderState is null) return false;
            return HasContent(fromFolder.Value.FolderState, customerEditState.AsDocumentRef());
        } 
        
        public bool IsEditInRootFolder(CustomerEditState customerEditState)
        {
            return IsInRootFolder(customerEditState.AsDocumentRef());
        }

        public async Task AddEditToFolder(string editId, FolderViewModel folderViewModel)
        {
            // A null view model is looked up with a null id.
            var fromFolder = FoldersCache.Lookup(folderViewModel?.Id);
            if (!fromFolder.HasValue) return;
            if (fromFolder.Value.FolderState is null) return;
            await AddToContent(fromFolder.Value.FolderState, editId);
        }

        public Task AddEditToSameFolderAs(string editId, string originalEditId)
        {
            return AddToSameFolderAsOriginal(editId, originalEditId);
        }

        public Task<bool> DeleteEditFolder(string folderId)
        {
            // The deleted folder's content always goes to its parent, provided the parent has a
            // state.
            return DeleteFolder(folderId, true);
        }

        private static EditorFolderContentType GetContentTypeForEditType(EditType editType)
        {
            // XMP metadata in-place edits have their own folder content type, and every other edit
            // type maps to CustomEdit, so loading folders for any of those other types loads the
            // same folders.
            var contentType = editType switch
            {
                EditType.XmpMetadataInPlace => EditorFolderContentType.EditorFolderDocXmlEdits,
                _ => EditorFolderContentType.CustomEdit
            };
            return contentType;
        }
    }
}
