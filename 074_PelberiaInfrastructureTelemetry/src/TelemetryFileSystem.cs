/*
 * Implements ITelemetryFileSystem by passing each call on to File, Directory, FileInfo and
 * FileStream.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Pelberia.Infrastructure.Telemetry;

public sealed class TelemetryFileSystem : ITelemetryFileSystem
{
    public Task AppendAllTextAsync(string path, string contents) => File.AppendAllTextAsync(path, contents);

    public Task<string[]> ReadAllLinesAsync(string path) => File.ReadAllLinesAsync(path);

    public Task WriteAllLinesAsync(string path, string[] contents) => File.WriteAllLinesAsync(path, contents);

    /// <summary>
    /// The existence check makes deleting a missing file do nothing.
    /// </summary>
    public void FileDelete(string path)
    {
        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }

    public bool FileExists(string path) => File.Exists(path);

    /// <summary>
    /// CreateDirectory also creates any missing parents and does nothing when the directory already
    /// exists.
    /// </summary>
    public void DirectoryEnsureExists(string path) => Directory.CreateDirectory(path);

    public Stream CreateFileStream(
        string path,
        FileMode fileMode,
        FileAccess fileAccess,
        FileShare fileShare) =>
        new FileStream(path, fileMode, fileAccess, fileShare);

    /// <summary>
    /// A missing directory yields an empty sequence instead of an exception, and only top-level
    /// files are searched.
    /// </summary>
    public IEnumerable<string> EnumerateFiles(string path, string searchPattern)
    {
        if (!Directory.Exists(path))
        {
            return [];
        }

        return Directory.EnumerateFiles(path, searchPattern, SearchOption.TopDirectoryOnly);
    }

    public long GetFileSize(string path) => new FileInfo(path).Length;
}
