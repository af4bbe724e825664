/*
 * A thin instance wrapper over System.IO file and directory calls, so the tagging services can
 * take it as an IIOHandler instead of calling the static File and Directory classes.
 */
using Pelberia.Editor.ViewModel.Interfaces;

namespace Pelberia.Editor.ViewModel.Services.Tagging;

public class SystemIOHandler : IIOHandler
{
    public bool FileExists(string path)
    {
        return File.Exists(path);
    }

    public void FileDelete(string path)
    {
        File.Delete(path);
    }

    public FileStream FileOpenWrite(string path)
    {
        return System.IO.File.OpenWrite(path);
    }

    public string[] DirectoryGetFiles(string path, string searchPattern, SearchOption searchOption)
    {
        // A missing directory yields an empty array instead of letting GetFiles throw.
        return !Directory.Exists(path) 
            ? [] 
            : System.IO.Directory.GetFiles(path, searchPattern, searchOption);
    }
}
