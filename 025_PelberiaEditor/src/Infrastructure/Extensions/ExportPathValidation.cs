/*
 * Validates export paths and folder names through the file system helper, returning a validity
 * flag and a user-facing message. Checks run in a fixed order: required, then full length for
 * folder paths, then invalid characters. The first failure is the one returned. Character errors
 * merge the helper's invalid characters with any non-ASCII characters, except on macOS, where the
 * ASCII check is skipped.
 */
using System.Linq;
using Pelberia.Client;

namespace Pelberia.Editor.Infrastructure.Extensions;

public static class ExportPathValidation
{
    public static bool IsValidPath(this IFileSystemHelper fileSystemHelper, string path)
    {
        // Unlike ValidatePath, only the helper's folder-name character check applies here, without
        // the ASCII check and without a message.
        return !string.IsNullOrWhiteSpace(path) && fileSystemHelper.IsValidFolderName(path).OnlyValidChars;
    }

    public static (bool valid, string? errorMessage) IsValidFolderPath(this IFileSystemHelper fileSystemHelper, string? rootPath, string? editFolder)
    {
        rootPath ??= string.Empty;

        if (string.IsNullOrWhiteSpace(editFolder))
        {
            return (false, "Required");
        }
        
        // Length is measured on the combined root and edit folder. For example, a 190-character
        // root and a 15-character folder join with a separator into 206 characters, which fails
        // the 200 limit.
        var fullPathLength = ValidateFullPathLength(Path.Combine(rootPath, editFolder), length: 200);
        if (!fullPathLength.valid)
        {
            return fullPathLength;
        }
        
        // Both character checks run even when the first one fails, so the message lists every
        // offending character found by either check.
        var (isValidEditFolder, invalidChars) = fileSystemHelper.IsValidFileName(editFolder);
        var (isValidEditFolderPath, invalidAsciiChars) = fileSystemHelper.ValidateAsciiByPlatform(editFolder);

        if (!isValidEditFolder || !isValidEditFolderPath)
        {
            var chars = new List<char>();
            chars.AddRange(invalidChars);
            chars.AddRange(invalidAsciiChars);

            return (false, InvalidCharactersErrorMessage(chars));
        }

        return (true, null);
    }

    private static (bool valid, string? errorMessage) ValidateFullPathLength(string? fullPath, int length = 200)
    {
        // A null path counts as length 0 and passes.
        fullPath ??= string.Empty;
        
        return fullPath.Length <= length
            ? (true, null)
            : (false, $"File path can not be larger than {length} characters");
    }

    public static (bool valid, string? errorMessage) ValidatePath(this IFileSystemHelper fileSystemHelper, string? path)
    {
        if (string.IsNullOrWhiteSpace(path))
        {
            return (false, "Required");
        }

        // The folder-name rule is applied to the whole path string.
        var (isValidPath, invalidChars) = fileSystemHelper.IsValidFolderName(path);
        var (isAsciiValidPath, invalidAsciiChars) = fileSystemHelper.ValidateAsciiByPlatform(path);

        if (!isValidPath || !isAsciiValidPath)
        {
            var chars = new List<char>();
            chars.AddRange(invalidChars);
            chars.AddRange(invalidAsciiChars);

            return (false, InvalidCharactersErrorMessage(chars));
        }

        return (true, null);
    }

    private static (bool, IEnumerable<char>) ValidateAsciiByPlatform(this IFileSystemHelper fileSystemHelper, string path)
    {
        // On macOS, every character passes this check.
        return PlatformHelper.IsOsx
            ? (true, Enumerable.Empty<char>()) 
            : fileSystemHelper.AreOnlyAsciiCharacters(path);
    }

    /// <summary>
    /// Receives both the helper's invalid characters and the non-ASCII ones and joins them into one
    /// message.
    /// </summary>
    private static string InvalidCharactersErrorMessage(IEnumerable<char> nonAsciiCharacters) =>
        $"Invalid characters: {nonAsciiCharacters.ToJoinedString()}";
}
