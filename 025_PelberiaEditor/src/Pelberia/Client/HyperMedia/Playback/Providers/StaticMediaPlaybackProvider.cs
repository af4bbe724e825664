/*
 * Base for providers that play a static resource through Player. Its constructor enables frame
 * navigation and rate direction changes and disables alternate video tracks. Derived classes call
 * GetPlaylistItem to fill a new item from content and configuration, then return it. LoadInternal
 * passes the item to Player.Open.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Model.Playback;
using Pelberia.Editor.Service.Playback;

namespace Pelberia.Client.HyperMedia.Playback.Providers
{
    public abstract class StaticMediaPlaybackProvider<TContentItem> : PlaybackProviderBase<TContentItem, IResourceContent>, IPlaybackScrubProvider, IPlaybackFrameNavigationProvider
        where TContentItem : PlaylistItem
    {
        /// <summary>
        /// Gets the type of the source media.
        /// </summary>
        public override FormalMediaSourceType SourceType => FormalMediaSourceType.Habari;

        public StaticMediaPlaybackProvider()
        {
            Features.CanNavigateByFrames = true;
            Features.CanChangeRateDirection = true;
            Features.HasAlternateVideoTracks = false;
        }

        public void SkipFrame(int offset)
        {
            Player.SkipFrame(offset);
        }

        public void ScrubFrame(int offset)
        {
            Player.ScrubFrame(offset);
        }

        protected TItem GetPlaylistItem<TItem>(IPlaybackContent content, PlaybackConfiguration configuration) where TItem : PlaylistItem, new()
        {
            var item = new TItem()
            {
                LoadAudio = true,
                AutoPlay = configuration.GetAutoPlay()
            };

            // Content marked IPlaybackRangeNotSupported leaves the range unset. Content with
            // IPlaybackTimings supplies range-specific times. Other content uses its general
            // playback start and end times. All of these are converted to milliseconds.
            if (!(content is IPlaybackRangeNotSupported))
            {
                if (content is IPlaybackTimings range)
                {
                    item.RangeStartTime = range.GetPlaybackRangeStartTime().ToTimeInMilliseconds();
                    item.RangeEndTime = range.GetPlaybackRangeEndTime().ToTimeInMilliseconds();
                }
                else
                {
                    item.RangeStartTime = content.GetPlaybackStartTime().ToTimeInMilliseconds();
                    item.RangeEndTime = content.GetPlaybackEndTime().ToTimeInMilliseconds();
                }
            }

            // The starting position depends on the seek mode chosen in the configuration.
            item.InitialPosition = content.GetSeekPosition(configuration.SeekMode);

            // A late start is applied only when the content allows it and condensed playback flags
            // are on. The out value from GetCondensePlaybackPositions starts as a zero TimeSpan
            // and is passed to UpdateStartLate.
            if (content.CanStartLate && configuration.AreCondensedPlaybackFlagsEnabled)
            {
                TimeSpan startLate = default(TimeSpan);
                content.GetCondensePlaybackPositions(configuration.StartLate, out startLate);
                UpdateStartLate(item, startLate);
            }

            return item;
        }

        protected override Task LoadInternal(TContentItem item, CancellationToken cancellation)
        {
            // A load that is already cancelled returns a completed task instead of throwing, so
            // awaiting code sees it as finished.
            if (cancellation.IsCancellationRequested )
            {
                return Task.CompletedTask;
            }

            return Player.Open(item, cancellation);
        }
    }
}
