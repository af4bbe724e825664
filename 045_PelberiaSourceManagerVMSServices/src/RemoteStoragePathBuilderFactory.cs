/*
 * Each Create call returns a new RemoteStoragePathBuilder, and all of them share the download URL
 * given at construction.
 */
using Pelberia.Client.Media.Core.Lookup;

namespace Pelberia.SourceManager.VMS.Services;

public class RemoteStoragePathBuilderFactory : IRemoteStoragePathBuilderFactory
{
    private readonly string _assetDownloadUrl;

    public RemoteStoragePathBuilderFactory(string assetDownloadUrl)
    {
        _assetDownloadUrl = assetDownloadUrl;
    }

    public IRemoteStoragePathBuilder Create() => new RemoteStoragePathBuilder(_assetDownloadUrl);
}
