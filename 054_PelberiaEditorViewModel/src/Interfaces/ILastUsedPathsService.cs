/*
 * Remembers the last used path for five kinds of import: edits, clips XML, tagging templates,
 * videos and image slides. Each kind has a synchronous Try getter and an async save.
 */
namespace Pelberia.Editor.ViewModel.Interfaces
{
    public interface ILastUsedPathsService
    {
        string TryGetImportEditPath();

        Task SaveImportEditPath(string path);

        string TryGetImportClipsXmlPath();

        Task SaveImportClipsXmlPath(string path);

        string TryGetImportTaggingTemplatePath();

        Task SaveImportTaggingTemplatePath(string path);

        string TryGetImportVideoPath();

        Task SaveImportVideoPath(string path);

        string TryGetImportImageSlidePath();

        Task SaveImportImageSlidePath(string path);
    }
}
