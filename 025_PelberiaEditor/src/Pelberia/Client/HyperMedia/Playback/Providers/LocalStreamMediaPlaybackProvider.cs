/*
 * Decides whether stream media can be played from local storage, then builds and loads the item
 * through the base class's TrySet. Content that already reports a local instance counts as
 * available at once. Otherwise the content's asset reference is resolved through the local
 * locator. An original video in permanent storage, or an instance in the cache or the permanent
 * store, counts as available. When the first lookup finds none of these, the locator is asked to
 * process the asset and the lookup runs once more.
 */
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Model.Playback;
using Pelberia.Editor.Service.Playback;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.Infrastructure.Services.Media.Lookup;
using System;
using System.Threading.Tasks;
using System.Threading;
using Pelberia.Client.Media.Primitives;
using Pelberia.Client.Media;

namespace Pelberia.Client.HyperMedia.Playback.Providers
{
    public class LocalStreamMediaPlaybackProvider : StreamMediaPlaybackProvider
    {

        public override MediaLocationType LocationType => MediaLocationType.Local;

        public LocalStreamMediaPlaybackProvider(IHyperManagerService assetLocator) : base(assetLocator) { }

        protected override Task<Tuple<bool, PlaylistItem>> TrySetPlaybackInternal(IStreamMediaContent content, PlaybackConfiguration configuration, CancellationToken cancellation)
        {
            // TrySet calls back into IsMediaAvailable below before it builds the playlist item.
            return TrySet(content, configuration, cancellation);
        }

        protected override async Task<bool> IsMediaAvailable(IStreamMediaContent content)
		{
			if (content.HasLocalInstance)
			{
                Logger.Debug("Local asset playback assumed for media already synced.");
				return true;
			}

			var source = content.GetMediaSource();
			return await HasInstance(source.AssetRef);
        }

        /// <summary>
        /// Recurses at most once: a call with process false may retry with process true, and that
        /// call never retries. Example: resolve returns null, so the retry runs ProcessAsync and
        /// resolves again; if that is still null, it returns false because process is now true.
        /// </summary>
        private async Task<bool> HasInstance(IAssetLookup assetRef, bool process = false)
        {
            if (process)
                await AssetLocator.LocalLocator.ProcessAsync(new[] { assetRef });

            var resp = await AssetLocator.LocalLocator.ResolveOneAsync(assetRef);

            if (resp == null)
                return !process && await HasInstance(assetRef, true);

            // An original video in permanent storage is enough, whatever the cache holds.
            var original = (resp?.LocalPermanentValue?.IsOriginalVideoPresent ?? false);

            if (original)
                return true;

            bool artifact = (resp?.LocalCacheValue?.HasInstance ?? false) || (resp?.LocalPermanentValue?.HasInstance ?? false);

            // No artifact on the first pass triggers the single processed retry.
            if (!process && !artifact)
                return await HasInstance(assetRef, true);
            return artifact;
        }
    }
}
