/*
 * Gets or creates an export folder for a user; the folder name defaults to "MyEdits".
 */
namespace Pelberia.Editor.Infrastructure.Utilities
{
    public interface IExportFolderProvider
    {
        string GetOrCreateExportFolder(string userName, string folderName = "MyEdits");
    }
}
