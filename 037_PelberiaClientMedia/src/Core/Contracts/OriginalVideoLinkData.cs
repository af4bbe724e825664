/*
 * Describes how an asset is tied to its original video file: a provider contract to check, create,
 * read, update, delete and list links, the stored link record, and a download segment type fixed
 * to the original video stream.
 */
using Pelberia.Asset.DownloadClient;

namespace Pelberia.Client.Media.Core.Contracts
{ 
  public interface IOriginalVideoLinkProvider
  {
    bool LinkExists(string assetId);
    bool LinkVideoExists(string assetId);
    
    bool CreateOrUpdateLink(string assetId, OriginalVideoLinkData data);
    
    OriginalVideoLinkData? ReadLink(string assetId);
    
    void DeleteLink(string assetAssetId);
    
    void UpdateLink(string assetId, Action<OriginalVideoLinkData> changeFunc);
    
    string[] GetAllLinkedAssets();
  }

  public class OriginalVideoLinkData
  {
    public int Version { get; set; }
    public string? Title { get; set; }
    
    public string OriginalVideoPath { get; set; }
    
    public TimeSpan Duration { get; set; }

    public DateTime CreatedDate { get; set; }

    public bool IsTransmux { get; set; }
    public bool VideoOnly { get; set; }
  }

  public class OriginalVideoSegment : AssetDownloader.Segment
  {
    public OriginalVideoSegment()
    {
      // Every instance carries this stream ID, set at construction.
      StreamId = "video-original";
    }
  }
}
