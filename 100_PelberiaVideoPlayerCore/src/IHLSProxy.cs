/*
 * Contract for an HLS proxy built by IHLSProxyFactory: it starts with an IHLSCache, with or
 * without a port, rewrites URIs into proxied form, and chooses variants through a replaceable
 * SelectVariant function plus PreferredQuality.
 */
using System;

namespace Pelberia.VideoPlayer.Core
{
    public interface IHLSProxy
    {
        void Start(int port, IHLSCache cache, IVideoPlayerLogger logger = null);
        void Start(IHLSCache cache, IVideoPlayerLogger logger = null);
        void Stop();

        void Clear();

        (Uri Url, bool WasPlaylistRewritten) RewriteURLAsProxied(Uri originalUri, int videoComponentIndex = 0);

        Func<System.Collections.Generic.IEnumerable<HLSVariantDescription>, VideoQuality, HLSVariantDescription> SelectVariant { get; set; }

        VideoQuality PreferredQuality { get; set; }
    }

    public interface IHLSProxyFactory
    {
        IHLSProxy CreateObject();
    }
}
