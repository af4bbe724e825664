using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Events;

namespace Pelberia.Editor.Services.Stats
{
    public class StatsReportingService
    {
        private readonly IEventManager EventManager;

        public StatsReportingService(IEventManager eventManager)
        {
            EventManager = eventManager;
            // Handlers run on the publishing thread, so they must not block or touch the UI.
            EventManager.GetEvent<MediaPlayerPossessionChangedEvent>().Subscribe(OnMediaPossessionChanged, ThreadOption.PublisherThread);
        }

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
