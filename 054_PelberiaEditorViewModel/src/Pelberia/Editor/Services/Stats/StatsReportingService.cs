using Pelberia.Data.Commands;
using Pelberia.Data.Entities;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Services.Content;

namespace Pelberia.Editor.Services.Stats
{
    public class StatsReportingService : IStatsReportingService
    {
        private readonly IEventManager EventManager;
        private readonly IDataAggregator _data;

        public StatsReportingService(IEventManager eventManager, IDataAggregator data)
        {
            EventManager = eventManager;
            _data = data;
            // Handlers run on the publishing thread, so they must not block or touch the UI.
            EventManager.GetEvent<MediaPlayerPossessionChangedEvent>().Subscribe(OnMediaPossessionChanged, ThreadOption.PublisherThread);
        }

        /// <summary>
        /// The web API's video-watched report takes a possession event and a customer, which a
        /// playback content does not carry; as for possessions below, no content type is reported.
        /// </summary>
        public Task ReportVideoSeen(IPlaybackContent args) => Task.CompletedTask;

        /// <summary>
        /// Sent through the data layer's common commands (the web client's clip-watched endpoint,
        /// kept for later when offline).
        /// </summary>
        public Task ReportClipWatched(string clipId, uint watchedPercent) =>
            _data.Common.ReportClipWatched(new[] { new ClipWatchedEntity { ClipId = clipId, WatchedPercent = watchedPercent } });

        /// <summary>
        /// A clip marked as unwatched is reported as watched to 0 percent.
        /// </summary>
        public Task ReportClipUnwatched(string clipId) => ReportClipWatched(clipId, 0);

        public void OnMediaPossessionChanged(MediaPlayerEventArgs eventArgs)
        {
            // Possessions that are not media content are ignored.
            if (eventArgs.CurrentPossession is not IMediaContent mediaContent)
            {
                return;
            }

            // Every content type currently falls through with no action, so this handler has no
            // effect.
            switch (mediaContent.ContentType)
            {
                case MediaContentType.Video:
                    break;
                case MediaContentType.Audio:
                    break;
                case MediaContentType.Image:
                    break;
            }
        }
    }
}
