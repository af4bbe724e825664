/*
 * Puts path combining, directory name lookup, directory and file existence checks, and directory
 * creation behind an interface.
 */
namespace Pelberia.Data.Local;

public interface IPathHelper
{
    string Combine(string path1, string path2);

    string GetDirectoryName(string path);

    bool DirectoryExists(string directoryPath);

    void CreateDirectory(string directoryPath);

    bool FileExists(string filePath);
}
