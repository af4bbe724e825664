/*
 * Builds remote HLS master playlist paths from a base URI.
 */
namespace Pelberia.Client.Media.Core.Lookup
{
  public interface IRemoteStoragePathBuilder
  {
    string GetMasterPlaylistPath(string assetId);
  }

  public class RemoteStoragePathBuilder : IRemoteStoragePathBuilder
  {
    private readonly string _uri;

    public RemoteStoragePathBuilder(string uri)
    {
      // All trailing slashes are removed so joining never doubles them: base "store//" with asset
      // "abc" gives "store/abc/hls/master.m3u8".
      _uri = uri.TrimEnd('/');
    }

    public string GetMasterPlaylistPath(string assetId)
    {
      return _uri + "/" + assetId + "/hls/master.m3u8";
    }
  }
}
