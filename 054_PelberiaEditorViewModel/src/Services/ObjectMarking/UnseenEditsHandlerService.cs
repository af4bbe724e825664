/*
 * Turns editor events into seen/unseen marker updates for edits. Deleting edits, opening an
 * existing edit for real use and closing edits that were cache-only and activated all mark those
 * edits seen. Received edits mark them unseen. Each subscription is tied to the base class's
 * Disposables so all of them end together.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;

using Pelberia.Editor.Infrastructure.Services.Media.Local;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Services;

using static Pelberia.Editor.Infrastructure.Events.EventSubscriptionExtensions;

namespace Pelberia.Editor.ViewModel.Services.ObjectMarking
{
    /// <summary>
    /// This class handles seen/unseen logic for clips' corresponding edits
    /// </summary>
    public class UnseenEditsHandlerService :
     ServiceWithEvents
    {
        public UnseenEditsHandlerService(
        IUnseenEditsMarkerService unseenEditsMarkerService,
        IEventManager eventManager) : base(eventManager)
        {
            ArgumentNullException.ThrowIfNull(unseenEditsMarkerService, nameof(unseenEditsMarkerService));

            // Signing in and a refresh event only (re)load marker state; they mark nothing. The
            // edits fetched at sign-in reach the edits lists before the first refresh event.
            EventsManager.GetEvent<ApplicationLoginEvent>().Subscribe(_ => unseenEditsMarkerService.Refresh())
            .DisposeWith(Disposables);
            EventsManager.GetEvent<RefreshEditsEvent>().Subscribe(_ =>
            {
                unseenEditsMarkerService.Refresh();
            })
            .DisposeWith(Disposables);

            // Deleted edits are marked seen so they no longer count as unseen.
            EventsManager.GetEvent<EditDeletedEvent>().SubscribeAsync(async args =>
            {
                await unseenEditsMarkerService.MarkAsSeen(args.EditIds.ToArray());
            })
            .DisposeWith(Disposables);

            // The filter skips opens made only to fill the cache; only a real open counts as the
            // user having seen the edit.
            EventsManager.GetEvent<OpeningExistingEditEvent>().SubscribeAsync(async args =>
            {
                await unseenEditsMarkerService.MarkAsSeen([args.EditId]);
            }, filter: args => !args.CacheOnly)
            .DisposeWith(Disposables);

            // The opposite case to the open filter: only a close of an edit that was opened
            // cache-only and had been activated marks it seen. A close where either flag is not
            // true does nothing here.
            EventsManager.GetEvent<CloseEditEvent>().SubscribeAsync(async args =>
            {
                await unseenEditsMarkerService.MarkAsSeen(args.EditIds.ToArray());
            }, filter: args => args.CacheOnly == true && args.Activated == true)
            .DisposeWith(Disposables);

            // Every edit id in a received event is marked unseen, with no filter.
            EventsManager.GetEvent<EditReceivedEvent>().SubscribeAsync(async args =>
            {
                await unseenEditsMarkerService.MarkAsUnseen(args.EditIds.ToArray());
            })
            .DisposeWith(Disposables);
        }
    }
}
