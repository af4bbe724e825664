/*
 * One generated clip rendition: its bitrate as text plus storage, delivery and CDN URLs.
 */
namespace LanvaLix.Encode
{
    public class ClipInfo
    {
        public string Kbps { get; set; }
        public string UrlStorage { get; set; }
        public string UrlDelivery { get; set; }
        public string UrlCdn { get; set; }
    }
}
