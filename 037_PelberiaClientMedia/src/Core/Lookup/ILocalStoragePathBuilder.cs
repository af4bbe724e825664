/*
 * Maps asset IDs to local folders, playlists, link files and on-disk sizes.
 */
namespace Pelberia.Client.Media.Core.Lookup
{
  public interface ILocalStoragePathBuilder
  {
    string GetRootPath();
    string GetPath(string assetId);
    string GetMasterPlaylistPath(string assetId);
    long GetAssetSizeOnDisk(string assetId);
    string GetOriginalVideoLinkPath(string assetId);
  }
}
