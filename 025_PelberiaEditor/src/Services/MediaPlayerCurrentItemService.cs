/*
 * Turns the event manager's playing and stopped-playing events into a stream of current-item
 * snapshots. A playing event always replaces the snapshot with the new content, marked as playing.
 * A stopped event only marks the snapshot stopped when it names the same content, so a late stop
 * for an earlier item leaves a newer one playing. Because the stream is backed by a
 * BehaviorSubject, each subscriber at once receives the latest snapshot, which starts as a null,
 * not-playing item.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Events;

namespace Pelberia.Editor.Services
{
    public class MediaPlayerCurrentItemService : ServiceWithEvents, IMediaPlayerCurrentItemService
    {
        private BehaviorSubject<MediaPlayerCurrentItem> _mediaPlayerContentSubject = new BehaviorSubject<MediaPlayerCurrentItem>(new MediaPlayerCurrentItem(null, false));
        public IObservable<MediaPlayerCurrentItem> MediaPlayerContent => _mediaPlayerContentSubject.AsObservable();


        public MediaPlayerCurrentItemService(IEventManager eventManager) : base(eventManager)
        {
            Subscribe<MediaPlayerContentPlayingEvent, MediaPlayerContentEventArgs>(MediaPlayerContentPlayingEventHandler);
            Subscribe<MediaPlayerContentStoppedPlayingEvent, MediaPlayerContentEventArgs>(MediaPlayerContentStoppedPlayingEventHandler);
        }

        private void MediaPlayerContentPlayingEventHandler(MediaPlayerContentEventArgs args)
        {
            _mediaPlayerContentSubject.OnNext(new MediaPlayerCurrentItem(args.Content, true));
        }

        private void MediaPlayerContentStoppedPlayingEventHandler(MediaPlayerContentEventArgs args)
        {
            // This comparison is by reference, since both operands are typed as an interface. If
            // another item has started since, this stop event changes nothing.
            if (_mediaPlayerContentSubject.Value.Content == args.Content)
                _mediaPlayerContentSubject.OnNext(new MediaPlayerCurrentItem(args.Content, false));
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            _mediaPlayerContentSubject?.Dispose();
            // The field is set to null so that a repeated Dispose call passes the null check
            // without disposing the subject a second time.
            _mediaPlayerContentSubject = null;
        }
    }
}
