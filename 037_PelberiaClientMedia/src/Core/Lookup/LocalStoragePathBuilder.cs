/*
 * Maps an asset id to paths under a fixed root and measures an asset folder's size through the
 * file system helper.
 */
using Serilog;

namespace Pelberia.Client.Media.Core.Lookup;

public class LocalStoragePathBuilder : ILocalStoragePathBuilder
{
    private readonly string _rootPath;
    private readonly IFileSystemHelper _fileSystemHelper;

    public LocalStoragePathBuilder(string rootPath, IFileSystemHelper fileSystemHelper)
    {
        _rootPath = rootPath;
        _fileSystemHelper = fileSystemHelper;
    }

    public string GetPath(string assetId) => Path.Combine(_rootPath, assetId);

    /// <summary>
    /// For root R and id a1 this gives R/a1/hls/master.m3u8, the file LocalHyperAssetLocator reads
    /// to detect an instance.
    /// </summary>
    public string GetMasterPlaylistPath(string assetId) => Path.Combine(GetPath(assetId), "hls", "master.m3u8");

    public string GetOriginalVideoLinkPath(string assetId) => Path.Combine(GetPath(assetId), "videolink");

    public string GetRootPath() => _rootPath;

    public long GetAssetSizeOnDisk(string assetId)
    {
        var path = GetPath(assetId);
        // The size is taken over the folder GetPath returns, the parent of both the hls folder and
        // the videolink path.
        return _fileSystemHelper.GetDirSize(path);
    }
}
