/*
 * Carries the metrics of one file download: where it came from, how it was served, its size, and
 * averaged timing and bandwidth figures. HlsDownloader sets MediaType after each FileDownloader
 * call.
 */
namespace Pelberia.Asset.DownloadClient.CdnStat
{
    public class DownloadStat
    {
        public string Url { get; set; }
        public string Host { get; set; }
        public ContentDeliveryMediaTypes MediaType { get; set; }

        public ContentDeliveryNetworks Network { get; set; }

        public bool IsRedirect { get; set; }

        public bool IsCacheHit { get; set; }

        public bool IsLocal { get; set; }

        public long Bytes { get; set; }

        public double AverageResponseRedirectTimeMs { get; set; }

        public double AverageResponseHeaderTimeMs { get; set; }

        public double AverageDownloadBandwidth { get; set; }
    }
}
