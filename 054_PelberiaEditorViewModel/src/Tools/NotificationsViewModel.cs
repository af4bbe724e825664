/*
 * Queues application notifications and shows at most five at a time, newest first. Every
 * notification is kept in an arrival-ordered list. The shown collection is refilled from that
 * list's first not-open entry each time a notification arrives or a shown one is removed.
 * Dismissing runs the sender's callback without awaiting it, then removes the notification.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Avalonia;

using Pelberia.Client.Controls.Timeline;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Events;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.Tools;

public class NotificationsViewModel : ViewModelWithSubscriptions
{
    private readonly int _limit;
    private readonly List<NotificationViewModel> _allNotifications = [];
    public ObservableCollection<NotificationViewModel> Notifications { get; } = [];

    public NotificationsViewModel(IEventManager eventManager)
    {
        _limit = 5;
        eventManager.GetEvent<ApplicationNotificationEvent>()
                    .Subscribe(ApplicationNotificationEventHandler, ThreadOption.UIThread)
                    .DisposeWith(Disposables);
    }

    public void ClearAllNotifications()
    {
        // Iterates a snapshot because each removal changes Notifications. Each removal also
        // promotes a pending notification, so with seven queued, the five shown are cleared and
        // the remaining two then appear.
        foreach (var notification in Notifications.ToList())
        {
            RemoveNotification(notification);
        }
    }

    private void ApplicationNotificationEventHandler(ApplicationNotificationEventArgs args)
    {
        var notification = new NotificationViewModel()
        {
            Message = args.Message,
            LearnMoreUri = args.LearnMoreUri,
            Id = args.Id,
        };
        notification.OnDismiss = () =>
        {
            args.OnDismiss?.Invoke().Forget();
            RemoveNotification(notification);
        };

        _allNotifications.Add(notification);
        TryAddFirstPendingNotification();
    }

    private void RemoveNotification(NotificationViewModel? notification)
    {
        if (notification == null)
        {
            return;
        }

        // Clearing OnDismiss makes a second dismiss of the same bubble do nothing.
        notification.OnDismiss = null;
        _ = _allNotifications.Remove(notification);
        // Only a shown notification frees a slot, so only then is a pending one promoted.
        if (Notifications.Remove(notification))
        {
            notification.IsOpen = false;
            TryAddFirstPendingNotification();
        }
    }

    private void TryAddFirstPendingNotification()
    {
        // At most one pending notification is shown per call. That suffices because each arrival
        // or removal changes the open count by one.
        int count = _allNotifications.Count(x => x.IsOpen);
        if (count < _limit)
        {
            var nextPendingAvailable = _allNotifications.FirstOrDefault(x => !x.IsOpen);
            AddNotification(nextPendingAvailable);
        }
    }

    private void AddNotification(NotificationViewModel? notification)
    {
        if (notification == null)
        {
            return;
        }

        notification.IsOpen = true;
        Notifications.Insert(0, notification);
    }
}
