/*
 * Asks for a URL to be resolved for a game asset. It names the resolver type and carries the
 * source, resolution, stream type, locale, content and provider.
 */
using LanvaLix.Notification;
using LanvaLix.Sport;

namespace LanvaLix.Operations.Containers
{
    public class ResolveUrlRequest
    {
        public string GameId { get; set; }
        public ServiceAssetResolverType ResolverType { get; set; }
        public string AssetId { get; set; }
        public string SourceId { get; set; }
        public string Resolution { get; set; }
        public string StreamType { get; set; }
        public string Locale { get; set; }
        public string Content { get; set; }
        public string Provider { get; set; }
    }
}
