/*
 * Wraps System.IO file, directory and drive calls behind an instance interface. On top of those
 * calls it adds extension-based file checks, name cleaning and validation against shared character
 * lists, collision-free file naming, recursive size totals and a merging directory move. The
 * static character lists and extension arrays feed the private helpers MatchesExtension,
 * IsValidName and RemoveInvalidChars, so editing a list changes every public check built on it.
 * Drive and size queries catch failures and return false, zero or null, while the plain wrappers
 * let System.IO exceptions reach the caller.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Serilog;

namespace Pelberia.Client;

public class FileSystemHelper : IFileSystemHelper
{
    /// <summary>
    /// Platform-invalid path characters plus the two wildcards and the double quote. Slashes and
    /// the colon are not in this list, so folder names may keep them.
    /// </summary>
    public static readonly ImmutableList<char> InvalidPathChars =
        Path.GetInvalidPathChars().Concat(['*', '?', '\"']).Distinct().ToImmutableList();

    /// <summary>
    /// Superset used for single file names: it adds the invalid file-name characters, the colon and
    /// both slashes, so a cleaned name cannot carry a directory or drive part.
    /// </summary>
    public static readonly ImmutableList<char> InvalidFileChars =
        Path.GetInvalidPathChars().Concat(Path.GetInvalidFileNameChars())
            .Concat([':', '*', '?', '\\', '/', '"']).Distinct().ToImmutableList();

    public static readonly string[] SupportedImageFileExtensions = [".jpg", ".jpeg", ".png", ".webp"];

    public static readonly string[] SupportedVideoFileExtensions =
        [".mp4", ".mov", ".avi", ".mpeg", ".mpg", ".mkv", ".wmv", ".webm"];

    public static readonly string[] SupportedCompressedFileExtensions = [".zip"];

    public bool IsLocalFolder(string fullPathOfDirectory)
    {
        try
        {
            // Paths starting with two backslashes (UNC network paths) are reported as not local
            // before DriveInfo is ever built.
            if (fullPathOfDirectory.StartsWith(@"\\", StringComparison.Ordinal))
            {
                return false;
            }
            var driveInfo = new DriveInfo(fullPathOfDirectory);
            // Only fixed drives count as local; removable, network, optical and RAM drives all
            // give false.
            return driveInfo.DriveType == DriveType.Fixed;
        }
        catch
        {
            // Any failure, for example a path DriveInfo rejects, is logged and treated as not
            // local.
            Log.Warning("Cannot determine type of path: {path}", fullPathOfDirectory);
            return false;
        }
    }

    /// <summary>
    /// File.GetAttributes throws when the path does not exist. So once the extension matches, the
    /// Is*File checks below throw for a missing path rather than return false.
    /// </summary>
    public bool IsFile(string fileName) => !File.GetAttributes(fileName).HasFlag(FileAttributes.Directory);

    /// <summary>
    /// With checkFileExists false only the extension is tested, so names of files not on disk can
    /// still be classified.
    /// </summary>
    public bool IsImageFile(string fileName, bool checkFileExists = true) =>
        MatchesExtension(fileName, SupportedImageFileExtensions) && (!checkFileExists || IsFile(fileName));

    public bool IsVideoFile(string fileName) =>
        MatchesExtension(fileName, SupportedVideoFileExtensions) && IsFile(fileName);

    public bool IsCompressedFile(string fileName) =>
        MatchesExtension(fileName, SupportedCompressedFileExtensions) && IsFile(fileName);

    public bool IsTaggingTemplateFile(string fileName) =>
        MatchesExtension(fileName, ".xml", ".ssttmpl", ".cwcode2sc") && IsFile(fileName);

    /// <summary>
    /// Compares the lower-cased extension, dot included, exactly against the list: "Photo.JPG"
    /// matches ".jpg", but "a.tar.gz" only yields ".gz".
    /// </summary>
    private static bool MatchesExtension(string fileName, params string[] extensions) =>
        extensions.Contains(Path.GetExtension(fileName)?.ToLower());

    public string GetValidFileName(string fileName) => RemoveInvalidChars(fileName, InvalidFileChars);

    public string GetValidFolderName(string folderName) => RemoveInvalidChars(folderName, InvalidPathChars);

    public (bool OnlyValidChars, IEnumerable<char> InvalidCharactersFound) IsValidFileName(string fileName) =>
        IsValidName(fileName, InvalidFileChars);

    public (bool OnlyValidChars, IEnumerable<char> InvalidCharactersFound) IsValidFolderName(string folderName) =>
        IsValidName(folderName, InvalidPathChars);

    public (bool IsCorrect, IEnumerable<char> InvalidCharactersFound) AreOnlyAsciiCharacters(string path)
    {
        path ??= string.Empty;
        // Collects each distinct character above code 127. A null path is treated as empty and
        // reported as all ASCII with nothing found.
        var invalidCharsInPath = path.Where(c => c > 127).Distinct().ToList();
        return (invalidCharsInPath.Count == 0, invalidCharsInPath);
    }

    private static (bool OnlyValidChars, IEnumerable<char> InvalidCharactersFound) IsValidName(string name,
        IEnumerable<char> invalidChars)
    {
        // Null, empty or whitespace-only names are invalid yet list no offending characters, so a
        // false flag does not guarantee a non-empty list.
        if (string.IsNullOrWhiteSpace(name))
        {
            return (false, Enumerable.Empty<char>());
        }

        // Each listed character is tested against the name and reported once, in the order of the
        // invalid-character list.
        var invalidCharsInName = invalidChars.Where(name.Contains).Distinct().ToList();
        return (invalidCharsInName.Count == 0, invalidCharsInName);
    }

    private static string RemoveInvalidChars(string path, IEnumerable<char> invalidChars) =>
        invalidChars.Aggregate(path, (current, c) => current.Replace(c, ' '));

    /// <summary>
    /// Tries the name as given, then appends " - 1", " - 2" and so on before the extension. For
    /// example, with report.pdf and "report - 1.pdf" present it returns the path of "report -
    /// 2.pdf".
    /// </summary>
    public string GetUniqueFileName(string rootPath, string initialFileName)
    {
        var fileName         = Path.GetFileNameWithoutExtension(initialFileName);
        var initialFileNameWithoutExtension = fileName;
        var extension        = Path.GetExtension(initialFileName);
        var num              = 0;

        try
        {
            var tempPath = Path.Combine(rootPath, fileName + extension);
            // Only existing files block a candidate. The counter stops at 1000, returning the " -
            // 1000" candidate whether or not it exists.
            while (File.Exists(tempPath) && num < 1000)
            {
                num++;
                fileName =  $"{initialFileNameWithoutExtension} - {num}";
                tempPath =  Path.Combine(rootPath, fileName + extension);
            }

            return tempPath;
        }
        catch (Exception ex)
        {
            // If building a candidate fails, it falls back to the root combined with the unaltered
            // initial name.
            Log.Error(ex, "Invalid file name, path: {RootPath} {FileName}", rootPath, fileName);
            return Path.Combine(rootPath, initialFileName);
        }
    }

    public long GetDirSize(string path)
    {
        // A missing directory counts as size zero instead of throwing.
        if (!Directory.Exists(path))
        {
            return 0;
        }

        return GetDirSizeInternal(new DirectoryInfo(path));
    }

    public long GetFileSize(string path)
    {
        var fileInfo = new FileInfo(path);
        // FileInfo.Length throws for a missing file; there is no fallback here.
        return fileInfo.Length;
    }

    public long? GetAvailableFreeSpace(string path) => GetDriveInfoValue(path, d => d.AvailableFreeSpace);

    public long? GetTotalSize(string path) => GetDriveInfoValue(path, d => d.TotalSize);

    /// <summary>
    /// Shared by the two drive queries: the selector reads one DriveInfo property, so the retry and
    /// logging live in one place.
    /// </summary>
    private static long? GetDriveInfoValue(string path, Func<DriveInfo, long> valueSelector)
    {
        try
        {
            try
            {
                // The first attempt uses the path as given. An I/O or access error retries with
                // the path's root, e.g. C:\data\x retries as C:\.
                var driveInfo = new DriveInfo(path);
                return valueSelector(driveInfo);
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
            {
                var driveInfo = new DriveInfo(Directory.GetDirectoryRoot(path));
                return valueSelector(driveInfo);
            }
        }
        catch (Exception ex)
        {
            // Anything else, including a failed retry, is logged and returned as null, so callers
            // can tell "unknown" from zero.
            Log.Warning(ex, "Cannot get DirectoryInfo value: {Path}", path);
            return null;
        }
    }

    public bool DirectoryExists(string path) => Directory.Exists(path);

    public bool FileExists(string path) => File.Exists(path);

    public void DirectoryMove(string sourceDirName, string destDirName) => Directory.Move(sourceDirName, destDirName);

    /// <summary>
    /// When the destination exists, the two trees are merged. Top-level files overwrite same-named
    /// files there, each subdirectory is merged recursively, and then the emptied source is
    /// removed. Otherwise one Directory.Move does the whole job.
    /// </summary>
    public void TryDirectoryMoveSafe(string sourceDirName, string destDirName)
    {
        if (Directory.Exists(destDirName))
        {
            var files = Directory.GetFiles(sourceDirName, "*", SearchOption.TopDirectoryOnly);
            var directories = Directory.GetDirectories(sourceDirName, "*", SearchOption.TopDirectoryOnly);

            foreach (var file in files)
            {
                File.Move(file, Path.Combine(destDirName, Path.GetFileName(file)), true);
            }

            foreach (var directory in directories)
            {
                TryDirectoryMoveSafe(directory, Path.Combine(destDirName, Path.GetFileName(directory)));
            }

            // The delete is non-recursive, so the source stays if anything is left in it; the
            // failure is swallowed.
            TryDirectoryDelete(sourceDirName);
        }
        else
        {
            Directory.Move(sourceDirName, destDirName);
        }
    }

    private static void TryDirectoryDelete(string path)
    {
        try
        {
            // With recursive set to false, only an empty directory is deleted.
            Directory.Delete(path, false);
        }
        catch (Exception)
        {
            // ignored
        }
    }

    public void DirectoryDelete(string path)
    {
        if (Directory.Exists(path))
        {
            Directory.Delete(path, true);
        }
    }

    public void FileDelete(string path)
    {
        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }

    /// <summary>
    /// CreateDirectory also creates missing parents and does nothing if the directory already
    /// exists.
    /// </summary>
    public void DirectoryEnsureExists(string path) => Directory.CreateDirectory(path);

    public IEnumerable<FileInfo> EnumerateFiles(string path, string searchPattern, SearchOption searchOption)
    {
        var directoryInfo = new DirectoryInfo(path);
        // A missing directory yields an empty sequence. Otherwise enumeration is lazy, so
        // traversal errors surface while the caller iterates.
        if (!directoryInfo.Exists)
        {
            return [];
        }

        return directoryInfo.EnumerateFiles(searchPattern, searchOption);
    }

    public Task AppendAllTextAsync(string path, string contents) => File.AppendAllTextAsync(path, contents);

    public Task WriteAllLinesAsync(string path, string[] contents) => File.WriteAllLinesAsync(path, contents);

    public Task WriteAllBytesAsync(string path, byte[] contents) => File.WriteAllBytesAsync(path, contents);

    public Task<string[]> ReadAllLinesAsync(string path) => File.ReadAllLinesAsync(path);

    public Task<byte[]> ReadAllBytesAsync(string path) => File.ReadAllBytesAsync(path);

    public Stream CreateFileStream(string path, FileMode fileMode, FileAccess fileAccess, FileShare fileShare) =>
        new FileStream(path, fileMode, fileAccess, fileShare);

    public Task WriteAllTextAsync(string path, string contents) => File.WriteAllTextAsync(path, contents);

    public void WriteAllText(string path, string contents) => File.WriteAllText(path, contents);


    public Task<string> ReadAllTextAsync(string path) => File.ReadAllTextAsync(path);

    public string ReadAllText(string path) => File.ReadAllText(path);

    public void FileMove(string sourceFileName, string destFileName) => File.Move(sourceFileName, destFileName);

    public void FileCopy(string sourceFileName, string destFileName, bool overwrite) =>
        File.Copy(sourceFileName, destFileName, overwrite);

    /// <summary>
    /// Sums the file lengths here and, recursively, in each subdirectory. An I/O or access error in
    /// a directory zeroes that directory's whole subtree, while sibling subtrees still count
    /// because each recursive call catches its own errors.
    /// </summary>
    public static long GetDirSizeInternal(DirectoryInfo dir)
    {
        try
        {
            var filesSize   = dir.GetFiles().Sum(fi => fi.Length);
            var folderSizeS = dir.GetDirectories().Sum(GetDirSizeInternal);

            return filesSize + folderSizeS;
        }
        catch (IOException)
        {
            return 0;
        }
        catch (UnauthorizedAccessException)
        {
            return 0;
        }
    }
}
