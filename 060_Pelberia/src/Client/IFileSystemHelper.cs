/*
 * Declares one contract for the client's file and folder work: checks on paths and names, size and
 * free-space queries, and reads, writes, moves, copies and deletes. Most of these come in both
 * synchronous and Task-based forms. System.IO types such as FileInfo, Stream, FileMode and
 * SearchOption pass straight through its signatures. Nothing in it fixes an order of calls or
 * shared state; that rests with whatever implements it.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Pelberia.Client;

/// <summary>
/// Helper class to perform file system operations
/// IMPORTANT !!! IMPORTANC !!!!!
/// LOW LEVEL AS BASIC AS POSSIBLE, NO BUSINESS LIKE FOLCDER NAMING CONVENTIONS !!!
/// </summary>
public interface IFileSystemHelper
{     
    #region Helper
    bool IsLocalFolder(string fullPathOfDirectory);
    bool IsFile(string fileName);    
    /// <summary>
    /// Callers that leave out checkFileExists get true.
    /// </summary>
    bool IsImageFile(string fileName,bool checkFileExists=true);
    bool IsVideoFile(string fileName);
    bool IsCompressedFile(string fileName);
    bool IsTaggingTemplateFile(string fileName);
    string GetValidFileName(string fileName);
    string GetValidFolderName(string folderName);
    (bool OnlyValidChars, IEnumerable<char> InvalidCharactersFound) IsValidFileName(string fileName);
    (bool OnlyValidChars, IEnumerable<char> InvalidCharactersFound) IsValidFolderName(string folderName);
    (bool IsCorrect, IEnumerable<char> InvalidCharactersFound) AreOnlyAsciiCharacters(string path);
    string GetUniqueFileName(string rootPath, string initialFileName);
    long GetDirSize(string path);
    long GetFileSize(string path);
    /// <summary>
    /// The nullable results of GetAvailableFreeSpace and GetTotalSize let an implementation return
    /// no value instead of a number, so callers must handle null.
    /// </summary>
    long? GetAvailableFreeSpace(string path);
    long? GetTotalSize(string path);
    #endregion Helper
    #region FileOperations
    bool DirectoryExists(string path);
    bool FileExists(string path);
    void DirectoryMove(string sourceDirName, string destDirName);
    void DirectoryDelete(string path);
    void FileDelete(string path);
    void DirectoryEnsureExists(string path);
    /// <summary>
    /// Returns FileInfo objects rather than path strings, so callers can read length and timestamps
    /// from each result.
    /// </summary>
    IEnumerable<FileInfo> EnumerateFiles(string path, string searchPattern, SearchOption searchOption);
    Task AppendAllTextAsync(string path, string contents);
    Task WriteAllLinesAsync(string path, string[] contents);
    Task WriteAllBytesAsync(string path, byte[] contents);
    Task<string[]> ReadAllLinesAsync(string path);
    Task<byte[]> ReadAllBytesAsync(string path);
    Stream CreateFileStream(string path, FileMode fileMode, FileAccess fileAccess, FileShare fileShare);
    Task WriteAllTextAsync(string path, string contents);
    void WriteAllText(string path, string contents);
    Task<string> ReadAllTextAsync(string path);
    string ReadAllText(string path);
    void FileMove(string sourceFileName, string destFileName);
    void FileCopy(string sourceFileName, string destFileName,bool overwrite);
    void TryDirectoryMoveSafe(string sourceDirName, string destDirName);
    #endregion FileOperations
}
