using System;
using System.Linq;
using System.Reactive.Linq;
using DynamicData;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.ViewModel.Services.Messaging;

namespace Pelberia.Editor.Services.Messaging;

/// <summary>
/// Shows a system notification for each chat message that arrives unread after the messages
/// are first loaded; its button opens the messages pane of the message's edit. One notification
/// stands per edit: a newer message replaces the older one.
/// </summary>
public class MessagingNotificationsService : ServiceBase
{
    private const string ActivityName = "messages";
    private const string ButtonName = "View Message";

    private readonly IMessagingService _messagingService;
    private readonly ISystemNotificationService _systemNotificationService;
    private readonly IEventManager _eventManager;

    public MessagingNotificationsService(IMessagingService messagingService, ISystemNotificationService systemNotificationService, IEventManager eventManager)
    {
        _messagingService = messagingService;
        _systemNotificationService = systemNotificationService;
        _eventManager = eventManager;
    }

    public void Start()
    {
        _systemNotificationService.RegisterButtonAction(ActivityName, editId =>
            _eventManager.RaiseWhenAppInitialized<OpenMessagesPaneEvent, OpenMessagesPaneEventArgs>(new OpenMessagesPaneEventArgs { EditId = editId }));

        // The first change set (sent even when empty) is the messages already stored at start:
        // they are not news.
        AddChildDisposable(_messagingService.Messages
            .Connect(suppressEmptyChangeSets: false)
            .Skip(1)
            .Subscribe(changes =>
            {
                foreach (var change in changes.Where(c => c.Reason == ChangeReason.Add))
                {
                    var message = change.Current;
                    if (message.IsReadByCurrentUser || message.IsHidden)
                        continue;

                    _systemNotificationService.Show("New message", message.Text, ButtonName, ActivityName,
                        message.EditId, $"message-{message.EditId}", false, false);
                }
            }));
    }
}
