/*
 * Adds tagging template operations to the folder services: loading, creating and deleting template
 * folders, moving templates, and checking or setting a template's folder.
 */
using LanvaLix.Config;

namespace Pelberia.Editor.ViewModel.Panels.Folders;

public interface ITaggingTemplatesFolderService : IFolderService, IReadOnlyFolderService
{
    Task LoadTaggingTemplatesFolders();
    Task<string> AddTaggingTemplatesFolder(string name, string parentId);
    Task<bool> MoveTaggingTemplatesToFolder(IEnumerable<TaggingTemplateRef> taggingTemplateRefs, string toFolderId);

    bool IsTemplateInFolder(TaggingTemplateRef documentRef, string folderId);

    bool IsTemplateInRootFolder(TaggingTemplateRef documentRef);

    /// <summary>
    /// Placement takes a template's string id, whereas the membership checks above take a
    /// TaggingTemplateRef.
    /// </summary>
    Task AddTaggingTemplateToFolder(string templateId, FolderViewModel folderViewModel);

    Task AddTaggingTemplateToSameFolderAs(string templateId, string originalTemplateId);

    Task<bool> DeleteTaggingTemplateFolder(string folderId);
}
