using Pelberia.Client;
using Pelberia.Client.Media.Core.Lookup;
using Pelberia.SourceManager.VMS.Services.Interfaces;

namespace Pelberia.SourceManager.VMS.Services;

/// <summary>
/// Builds LocalStoragePathBuilder instances for a given project path and video cache path.
/// When permanent = true, returns a builder rooted at Captures; otherwise rooted at VideoCache.
/// </summary>
public class LocalStoragePathBuilderFactory : ILocalStoragePathBuilderFactory
{
    private readonly ISourceManagerStorageLocator _storageLocator;
    private readonly IFileSystemHelper _fileSystemHelper;

    public LocalStoragePathBuilderFactory(ISourceManagerStorageLocator storageLocator, IFileSystemHelper fileSystemHelper)
    {
        _storageLocator = storageLocator;
        _fileSystemHelper = fileSystemHelper;
    }

    /// <summary>
    /// permanent selects the captures store; the default selects the video cache.
    /// </summary>
    public ILocalStoragePathBuilder Create(bool permanent = false)
    {
        var rootFolder = permanent ? _storageLocator.GetCapturesStore() : _storageLocator.GetVideoCache();

        return new LocalStoragePathBuilder(rootFolder, _fileSystemHelper);
    }
}
