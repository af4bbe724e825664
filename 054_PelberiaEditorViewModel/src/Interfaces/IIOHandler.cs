/*
 * Wraps file system calls (exists, delete, open for write, list directory files) behind an
 * interface that callers depend on instead of the static file APIs.
 */
namespace Pelberia.Editor.ViewModel.Interfaces
{
    public interface IIOHandler
    {
        bool FileExists(string path);

        void FileDelete(string path);

        FileStream FileOpenWrite(string path);

        string[] DirectoryGetFiles(string path, string searchPattern, SearchOption searchOption);
    }
}
