/*
 * Base for providers that play stream media. TrySet first asks IsMediaAvailable, which returns
 * true unless a derived class overrides it. It then builds an item and sets its range, start
 * position, audio flag and an optional late start, and returns (true, item); unavailable media
 * gives (false, null). GetPlaylistItem resolves the asset through the local locator and picks a
 * direct file item or an HLS item. LoadInternal sets the feature flags when an item loads and
 * opens it on Player. Frame, scrub and seek calls go to Player.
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
using Pelberia.Client.Media;

namespace Pelberia.Client.HyperMedia.Playback.Providers
{

    public abstract class StreamMediaPlaybackProvider : PlaybackProviderBase<PlaylistItem, IStreamMediaContent>, 
															IPlaybackFrameNavigationProvider, IPlaybackScrubProvider
    {

        protected IHyperManagerService AssetLocator { get; }

        /// <summary>
        /// Gets the type of the source media stream technology.
        /// </summary>
        /// <value>
        /// The type of the source.
        /// </value>
        public override FormalMediaSourceType SourceType => FormalMediaSourceType.Hls;

        public override double Position => Player.Position;

        /// <summary>
        /// Always true here, so frame navigation and rate direction changes are enabled for every
        /// loaded item.
        /// </summary>
        protected bool FrameModeAllowed => true;

        public StreamMediaPlaybackProvider(IHyperManagerService assetLocator) : base()
        {
            AssetLocator = assetLocator;
        }

        protected override Task LoadInternal(PlaylistItem item, CancellationToken cancellation)
        {
            // A null item is ignored and leaves the feature flags unchanged.
            if (item == null)
            {
                return Task.CompletedTask;
            }

            Features.CanNavigateByFrames = FrameModeAllowed;
            Features.CanChangeRateDirection = FrameModeAllowed;

            // Stream items enable alternate video tracks, whereas the static provider disables
            // them.
            Features.HasAlternateVideoTracks = true;

            // A cancellation requested by this point throws. A request that arrives before
            // PlayItem's own check returns a completed task instead.
            cancellation.ThrowIfCancellationRequested();
            return PlayItem(item, cancellation);
        }

        protected async Task<Tuple<bool, PlaylistItem>> TrySet(IStreamMediaContent content, PlaybackConfiguration configuration, CancellationToken cancellation)
        {
            if (await IsMediaAvailable(content))
            {
                cancellation.ThrowIfCancellationRequested();
                var item = await GetPlaylistItem(content, configuration);

                // Stream content always takes its range from the range start and end times,
                // converted to milliseconds. No interface check is made, unlike the static
                // provider.
                item.RangeStartTime = content.GetPlaybackRangeStartTime().ToTimeInMilliseconds();
                item.RangeEndTime = content.GetPlaybackRangeEndTime().ToTimeInMilliseconds();

                item.InitialPosition = content.GetSeekPosition(configuration.SeekMode);
                // Replaces the LoadAudio = true set in GetPlaylistItem, so ForceMute turns audio
                // off.
                item.LoadAudio = !configuration.ForceMute;

                // A late start is applied only when the content allows it and condensed playback
                // flags are on. It starts from a zero TimeSpan, which GetCondensePlaybackPositions
                // fills.
                if (content.CanStartLate && configuration.AreCondensedPlaybackFlagsEnabled)
                {
                    TimeSpan startLate = default(TimeSpan);
                    content.GetCondensePlaybackPositions(configuration.StartLate, out startLate);
                    UpdateStartLate(item, startLate);
                }

                return new Tuple<bool, PlaylistItem>(true, item);
            }

            return new Tuple<bool, PlaylistItem>(false, null);
        }

        private async Task<PlaylistItem> GetPlaylistItem(IStreamMediaContent content, PlaybackConfiguration configuration)
        {
            var source = content.GetMediaSource();
            // The asset is resolved again here, separately from any lookup made by
            // IsMediaAvailable.
            var assetMap = await AssetLocator.LocalLocator.ResolveOneAsync(source.AssetRef);

            // A present original video is played straight from its path at high quality. Otherwise
            // the asset is streamed as HLS by its ID at the configured quality.
            if (assetMap.LocalPermanentValue.IsOriginalVideoPresent)
            {
                return new UriPlaylistItem()
                {
                    Uri = assetMap.LocalPermanentValue.OriginalVideoPath,
                    LoadAudio = true,
                    AutoPlay = configuration.GetAutoPlay(),
                    StartWithLivePreview = configuration.StartWithLivePreview,
                    VideoQuality = EditorVideoQuality.High
                };

            }
            else
            {
                return new HlsPlaylistItem()
                {
                    AssetId = source.AssetRef?.AssetID,
                    LoadAudio = true,
                    AutoPlay = configuration.GetAutoPlay(),
                    StartWithLivePreview = configuration.StartWithLivePreview,
                    VideoQuality = configuration.VideoQuality
                };
            }
        }

        public void SkipFrame(int offset)
        {
            Player.SkipFrame(offset);
        }

        public void ScrubFrame(int offset)
        {
            Player.ScrubFrame(offset);
        }

        public override void ScrubTo(double position)
        {
            // Local providers scrub on the player directly; other locations use the base
            // implementation.
            if ( LocationType == MediaLocationType.Local)
            {
                Player.ScrubTo(position);
                return;
            }

            base.ScrubTo(position);
        }

        public override void SeekTo(double position)
        {
            // Seeks go straight to the player whatever the location type.
            Player.SeekTo(position);
        }

        private Task PlayItem(PlaylistItem item, CancellationToken cancellation)
        {
            if (cancellation.IsCancellationRequested)
            {
                return Task.CompletedTask;
            }

            return Player.Open(item, cancellation);
        }

		protected virtual Task<bool> IsMediaAvailable(IStreamMediaContent content)
		{
			// By default all media counts as available; the local provider overrides this with an
			// asset lookup.
			return Task.FromResult(true);
        }
    }
}
