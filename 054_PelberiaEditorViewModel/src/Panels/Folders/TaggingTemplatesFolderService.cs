/*
 * Folder service for tagging templates. It loads, adds, moves into and deletes editor folders of
 * content type TaggingTemplate through the shared EditorFolderService, first looking target
 * folders up by id in FoldersCache.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Pelberia.Data.Commands;
using Pelberia.Data.Queries;
using LanvaLix.Config;
using LanvaLix.Editor;

namespace Pelberia.Editor.ViewModel.Panels.Folders;

public class TaggingTemplatesFolderService(IDataProvider dataProvider, IDataAggregator dataAggregator) 
    : EditorFolderService(dataProvider, dataAggregator), ITaggingTemplatesFolderService
{
    public async Task LoadTaggingTemplatesFolders()
    {
        await LoadEditorFolders(EditorFolderContentType.TaggingTemplate);
    }
    
    public Task<string?> AddTaggingTemplatesFolder(string name, string? parentId)
    {
        return AddEditorsFolder(name, parentId, EditorFolderContentType.TaggingTemplate);

    }

    public async Task<bool> MoveTaggingTemplatesToFolder(IEnumerable<TaggingTemplateRef>? taggingTemplateRefs, string? toFolderId)
    {
        var maybeToFolder = FoldersCache.Lookup(toFolderId); 
        // Lookup yields an optional, and the && short-circuit returns false for an unknown target
        // folder without attempting the move.
        return maybeToFolder.HasValue && await MoveContentsToFolder(taggingTemplateRefs, maybeToFolder.Value.FolderState);
    }

    public bool IsTemplateInFolder(TaggingTemplateRef documentRef, string folderId)
    {
        var maybeFolder = FoldersCache.Lookup(folderId);
        // A cached folder with no FolderState counts as not holding the template, as does an
        // unknown folder id.
        if (maybeFolder.HasValue && maybeFolder.Value.FolderState == null)
            return false;

        return maybeFolder.HasValue && HasContent(maybeFolder.Value.FolderState, documentRef);
    }

    public bool IsTemplateInRootFolder(TaggingTemplateRef? documentRef)
    {
        return IsInRootFolder(documentRef);
    }

    public async Task AddTaggingTemplateToFolder(string? templateId, FolderViewModel? folderViewModel)
    {
        var maybeFolder = FoldersCache.Lookup(folderViewModel?.Id);
        // This returns silently when the folder is unknown or has no state, so the caller gets no
        // sign that nothing was added.
        if (maybeFolder.HasValue && maybeFolder.Value.FolderState == null)
            return;

        if (!maybeFolder.HasValue)
            return;

        await AddToContent(maybeFolder.Value.FolderState, templateId);
    }

    public Task AddTaggingTemplateToSameFolderAs(string? templateId, string originalTemplateId)
    {
        return AddToSameFolderAsOriginal(templateId, originalTemplateId);
    }

    public Task<bool> DeleteTaggingTemplateFolder(string? folderId)
    {
        return DeleteFolder(folderId, true);
    }
}
