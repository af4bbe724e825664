/*
 * Content delivery networks a response can be attributed to, or Unknown.
 */
namespace Pelberia.Asset.DownloadClient.CdnStat
{
    public enum ContentDeliveryNetworks
    {
        Unknown,
        Akamai,
        Cloudflare
    }
}
