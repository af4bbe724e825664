/*
 * Passes path and directory calls straight to System.IO, giving IPathHelper a real file-system
 * implementation; CreateDirectory also creates missing parent folders.
 */
using System.IO;

namespace Pelberia.Data.Local.LiteDb
{
    public class PathHelper : IPathHelper
    {
        public string Combine(string path1, string path2) => Path.Combine(path1, path2);

        public string GetDirectoryName(string path) => Path.GetDirectoryName(path);

        public bool DirectoryExists(string directoryPath) => Directory.Exists(directoryPath);

        public bool FileExists(string filePath) => File.Exists(filePath);

        public void CreateDirectory(string directoryPath) => Directory.CreateDirectory(directoryPath);
    }
}
