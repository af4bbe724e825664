/*
 * Where a response's content came from: origin or a CDN cache tier.
 */
namespace Pelberia.Asset.DownloadClient.CdnStat
{
    public enum ContentDeliveryFileSources
    {
        Unknown,
        Origin,
        CDNNode,
        CDNNetwork,
    }
}
