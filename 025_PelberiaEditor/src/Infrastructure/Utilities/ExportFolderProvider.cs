/*
 * Resolves the folder for exported edits. A root export location stored in settings is returned as
 * is when it names an existing directory, and folderName is then ignored. Otherwise the path is
 * VendorRoot, then the user name without spaces, then folderName; it is sanitized when validation
 * fails and created, with creation errors only logged.
 */
using Serilog;
using Pelberia.Client;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.Model;
using Pelberia.Editor.Services.Interfaces;

namespace Pelberia.Editor.Infrastructure.Utilities;

public class ExportFolderProvider : IExportFolderProvider
{
    private readonly ISettings _settings;
    private readonly IStorageLocator _storageLocator;
    private readonly IFileSystemHelper _fileSystemHelper;

    public ExportFolderProvider(
        ISettings settings,
        IStorageLocator storageLocator,
        IFileSystemHelper fileSystemHelper)
    {
        _settings = settings;
        _storageLocator = storageLocator;
        _fileSystemHelper = fileSystemHelper;
    }

    public string GetOrCreateExportFolder(string userName, string folderName = "MyEdits")
    {
        // Checked before settings are read, so a blank user name throws even when a configured
        // path exists.
        if (string.IsNullOrWhiteSpace(userName))
        {
            throw new ArgumentException("User name must not be empty", nameof(userName));
        }

        if (!ReadSettingsPath(out var path))
        {
            // Trims and removes inner spaces, e.g. " a b " becomes "ab".
            var normalizedUserName = userName.Trim().Replace(" ", "");

            path = Path.Combine(_storageLocator.VendorRoot, normalizedUserName, folderName);

            TryAlternativePathIfPathHasInvalidChars(ref path);

            try
            {
                _fileSystemHelper.DirectoryEnsureExists(path);
            }
            catch (Exception e)
            {
                // The built path is still returned, even though the folder may not exist.
                Log.Logger.Warning(e, "Unable to create {FolderName} user storage folder", folderName);
            }
        }

        return path;
    }

    private bool ReadSettingsPath(out string path)
    {
        // A missing key leaves path empty or null, which counts as invalid along with a path to a
        // directory that is gone.
        _settings.TryGetValue(Constants.Storage.ConfigurationRootExportLocation, out path!);
        var isNotValidPath = string.IsNullOrEmpty(path) || !_fileSystemHelper.DirectoryExists(path);
        return !isNotValidPath;
    }

    private void TryAlternativePathIfPathHasInvalidChars(ref string path)
    {
        if (!ExportPathValidation.ValidatePath(_fileSystemHelper, path).Item1)
        {
            // Only applied when the first item of the validation result is false.
            path = _fileSystemHelper.GetValidFileName(path);
        }
    }
}
