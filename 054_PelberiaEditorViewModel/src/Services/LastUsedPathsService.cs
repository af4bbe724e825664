/*
 * Supplies starting folders for the import dialogs for edits, clips XML, tagging templates, videos
 * and image slides, and remembers the folder last chosen for each. Each getter builds an ordered
 * list of candidates and returns the first one that exists as a directory. The list starts with
 * the path remembered in the user's import options and falls back either to per-user folders under
 * the vendor root or to a standard user folder. Each saver writes the path into the current import
 * options and then awaits saving those options.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Pelberia.Client;
using Pelberia.Data;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Interfaces;

namespace Pelberia.Editor.ViewModel.Services;

public class LastUsedPathsService : ILastUsedPathsService
{
    private readonly IStorageLocator _storageLocator;
    private readonly IFileSystemHelper _fileSystemHelper;
    private readonly IUserConfigurationService _userConfigurationService;
    private readonly IUserContext _userContext;

    /// <summary>
    /// The user name becomes a folder segment with its ends trimmed and every space removed, so "
    /// Jo Ann " gives "JoAnn"; tabs and other characters are kept.
    /// </summary>
    private string UserNameAsPath => _userContext.Current.UserName.Trim().Replace(" ", "");

    public LastUsedPathsService(IStorageLocator storageLocator, IFileSystemHelper fileSystemHelper, IUserConfigurationService userConfigurationService, IUserContext userContext)
    {
        _storageLocator = storageLocator;
        _fileSystemHelper = fileSystemHelper;
        _userConfigurationService = userConfigurationService;
        _userContext = userContext;
    }

    public string TryGetImportEditPath()
    {
        // Order sets the priority, from the most specific folder to the least. For example, if the
        // remembered folder was deleted and MyEdits is missing but the user's own folder exists,
        // Vendor Root\<username> is returned.
        string[] paths =
        {
            _userConfigurationService.Options.Current.ImportOptions.LastImportEditPath,

            // Vendor Root\<username>\MyEdits
            Path.Combine(_storageLocator.VendorRoot, UserNameAsPath, "MyEdits"),

            // Vendor Root\<username>
            Path.Combine(_storageLocator.VendorRoot, UserNameAsPath),

            // Vendor Root
            Path.Combine(_storageLocator.VendorRoot)
        };

        return FirstExistingPathOf(paths);
    }

    public async Task SaveImportEditPath(string path)
    {
        // The in-memory options are changed first, so the save that follows includes the new path.
        _userConfigurationService.Options.Current.Update((ImportOptions importOptions) => importOptions.LastImportEditPath = path);
        await _userConfigurationService.SaveImportOptions();
    }

    /// <summary>
    /// Only two candidates are tried here: the remembered path, then the user's documents folder.
    /// </summary>
    public string TryGetImportClipsXmlPath()
    {
        return FirstExistingPathOf(new []
        {
            _userConfigurationService.Options.Current.ImportOptions.LastImportClipsXmlPath,
            _storageLocator.GetMyDocuments()
        });
    }

    public async Task SaveImportClipsXmlPath(string path)
    {
        _userConfigurationService.Options.Current.Update((ImportOptions importOptions) => importOptions.LastImportClipsXmlPath = path);
        await _userConfigurationService.SaveImportOptions();
    }

    public string TryGetImportTaggingTemplatePath()
    {
        string[] paths =
        {
            _userConfigurationService.Options.Current.ImportOptions.LastImportTaggingTemplatePath,

            // Vendor Root\<username>\Tagging
            Path.Combine(_storageLocator.VendorRoot, UserNameAsPath, "Tagging"),

            // Vendor Root\<username>
            Path.Combine(_storageLocator.VendorRoot, UserNameAsPath),

            // Vendor Root
            Path.Combine(_storageLocator.VendorRoot)
        };

        return FirstExistingPathOf(paths);
    }

    public async Task SaveImportTaggingTemplatePath(string path)
    {
        _userConfigurationService.Options.Current.Update((ImportOptions importOptions) => importOptions.LastImportTaggingTemplatePath = path);
        await _userConfigurationService.SaveImportOptions();
    }

    public string TryGetImportVideoPath()
    {
        return FirstExistingPathOf(new [] { _userConfigurationService.Options.Current.ImportOptions.LastImportVideoPath, _storageLocator.GetMyVideos() });
    }

    public async Task SaveImportVideoPath(string path)
    {
        _userConfigurationService.Options.Current.Update((ImportOptions importOptions) => importOptions.LastImportVideoPath = path);
        await _userConfigurationService.SaveImportOptions();
    }

    public string TryGetImportImageSlidePath()
    {
        return FirstExistingPathOf(new [] { _userConfigurationService.Options.Current.ImportOptions.LastImportImageSlidePath, _storageLocator.GetMyPictures() });
    }

    public async Task SaveImportImageSlidePath(string path)
    {
        _userConfigurationService.Options.Current.Update((ImportOptions importOptions) => importOptions.LastImportImageSlidePath = path);
        await _userConfigurationService.SaveImportOptions();
    }

    /// <summary>
    /// Candidates are checked in array order and the check stops at the first match; null is
    /// returned when none exists.
    /// </summary>
    private string FirstExistingPathOf(string[] paths)
    {
        return paths.FirstOrDefault(x => _fileSystemHelper.DirectoryExists(x));
    }
}
