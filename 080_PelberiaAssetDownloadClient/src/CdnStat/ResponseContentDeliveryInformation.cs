/*
 * Classification of one response: serving network, source tier, and whether a CDN tier cached it.
 */
namespace Pelberia.Asset.DownloadClient.CdnStat
{
    public class ResponseContentDeliveryInformation
    {
        public ContentDeliveryNetworks Network { get; set; }
        public ContentDeliveryFileSources FileSource { get; set; }
        public bool IsCachedResponse { get; set; }
    }
}
