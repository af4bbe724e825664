using System;
using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;
using Pelberia.Data;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Services.Messaging;
using System.Reactive.Disposables;
using Pelberia.Editor.ViewModel.Dialogs;

namespace Pelberia.Editor.ViewModel.ViewModel.Main.Chat;

/// <summary>
/// Messages of one thread (edit plus clip), sorted by UTC time, with a first-unread marker and
/// grouping of neighbouring messages.
/// </summary>
public class ChatMessagesViewModel : ReactiveViewModel
{
    private readonly IMessagingService _messagingService;
    private readonly AppBroker _appBroker;
    private string _firstUnreadMessageId;
    private readonly ReadOnlyObservableCollection<ChatMessageViewModel> _messages;
    private readonly Subject<ChatMessageViewModel> _editMessageRequestedSubject = new();
    public ThreadKey Key { get; }

    public ReadOnlyObservableCollection<ChatMessageViewModel> Messages => _messages;

    public ReactiveCommand<ChatMessageViewModel, Unit> EditMessageCommand { get; }
    public ReactiveCommand<ChatMessageViewModel, Unit> DeleteMessageCommand { get; }
    public ReactiveCommand<ChatMessageViewModel, Unit> UndeleteMessageCommand { get; }
    public ReactiveCommand<ChatMessageViewModel, Unit> MarkAsUnreadMessageCommand { get; }
    public ReactiveCommand<ChatMessageViewModel, Unit> CopyAllTextCommand { get; }

    public IObservable<ChatMessageViewModel> EditMessageRequested => _editMessageRequestedSubject;

    public event Action<ChatMessageViewModel> ScrollIntoView;

    public bool FollowFirstUnread { get; set; } = true;
    public event Action ScrollToEnd;

    public ChatMessagesViewModel(
        InfrastructureBroker infrastructureBroker,
        AppBroker appBroker,
        IMessagingService messagingService,
        IUserContext userContext,
        ThreadKey key)
    {
        _appBroker = appBroker;
        _messagingService = messagingService;
        Key = key;

        // A null key leaves Messages unbound and unused; the commands are still created.
        if (Key != null)
        {
            // View models are updated in place on model changes rather than recreated; DisposeMany
            // disposes removed ones. After each change the unread marker and grouping are
            // recomputed on the main thread.
            _messagingService.Messages.Connect()
                .Filter(x => x.EditId == Key.EditId && x.ClipId == Key.ClipId)
                .TransformWithInlineUpdate(x => new ChatMessageViewModel(x, userContext.Current), (x, m) => x.UpdateModel(m))
                .ObserveOnMainThread(infrastructureBroker.SchedulerProvider)
                .SortAndBind(out _messages, SortExpressionComparer<ChatMessageViewModel>.Ascending(x => x.UtcTime))
                .DisposeMany()
                .Subscribe(_ =>
                {
                    UpdateLocalFirstUnreadMessage(_firstUnreadMessageId);
                    UpdateTimeGrouping();
                })
                .DisposeWith(Disposables);

            // Bursts of read-marker changes within 100 ms are collapsed to the last one.
            _messagingService.ThreadReadMarkerChanges
                .Where(x => x.Key == Key)
                .Throttle(TimeSpan.FromMilliseconds(100), infrastructureBroker.SchedulerProvider.TaskPool)
                .ObserveOnMainThread(infrastructureBroker.SchedulerProvider)
                .Subscribe(x =>
                {
                    SetLocalFirstUnreadMarker(x.MessageId);
                })
                .DisposeWith(Disposables);
        }

        EditMessageCommand = ReactiveCommand.Create<ChatMessageViewModel>(DoEditMessage)
            .DisposeWith(Disposables);

        DeleteMessageCommand = ReactiveCommand.CreateFromTask<ChatMessageViewModel>(DoDeleteMessage)
            .DisposeWith(Disposables);

        UndeleteMessageCommand = ReactiveCommand.CreateFromTask<ChatMessageViewModel>(DoUndeleteMessage)
            .DisposeWith(Disposables);

        MarkAsUnreadMessageCommand = ReactiveCommand.CreateFromTask<ChatMessageViewModel>(DoMarkAsUnreadMessage)
            .DisposeWith(Disposables);

        CopyAllTextCommand = ReactiveCommand.Create<ChatMessageViewModel>(DoCopyAllText)
            .DisposeWith(Disposables);
    }

    private void DoEditMessage(ChatMessageViewModel message)
    {
        _editMessageRequestedSubject.OnNext(message);
    }

    private async Task DoDeleteMessage(ChatMessageViewModel message)
    {
        await _messagingService.DeleteMessage(message.Id);
    }

    private async Task DoUndeleteMessage(ChatMessageViewModel message)
    {
        await _messagingService.UndeleteMessage(message.Id);
    }

    private async Task DoMarkAsUnreadMessage(ChatMessageViewModel message)
    {
        // Re-enables scrolling to the marker so the view jumps to the message just marked unread.
        FollowFirstUnread = true;

        await _messagingService.MarkMessageAsUnread(message.Id);
    }

    private void DoCopyAllText(ChatMessageViewModel message)
    {
        // Hidden messages are never copied.
        if (message.IsHidden)
        {
            return;
        }

        var textToCopy = message.Text;
        _appBroker.ClipboardProvider.SetClipboard(textToCopy);
    }

    /// <summary>
    /// With a marker and following enabled, scroll to that message; otherwise scroll to the end. A
    /// marker id missing from the list scrolls nowhere.
    /// </summary>
    private void UpdateLocalFirstUnreadMessage(string messageId)
    {
        foreach (var message in Messages)
        {
            message.IsFirstUnread = messageId != null && message.Id == messageId;
        }

        if (messageId != null && FollowFirstUnread)
        {
            var firstUnreadMessage = Messages.FirstOrFirstOrDefault(x => x.Id == messageId);
            if (firstUnreadMessage != null)
            {
                ScrollIntoView?.Invoke(firstUnreadMessage);
            }
        }
        else
        {
            ScrollToEnd?.Invoke();
        }
    }

    /// <summary>
    /// Messages from the same sender less than 5 minutes apart are merged; for example, 10:00,
    /// 10:03 and 10:09 give groups [10:00, 10:03] and [10:09]. The first unread message always
    /// starts a new group, so it must be set before this runs.
    /// </summary>
    private void UpdateTimeGrouping()
    {
        var messages = Messages;
        for (int i = 0; i < messages.Count; ++i)
        {
            var current = messages[i];
            var prev = i > 0 ? messages[i - 1] : null;
            var next = i < messages.Count - 1 ? messages[i + 1] : null;

            bool isMergeToPrev = prev != null && prev.Sender?.User?.Id == current.Sender?.User?.Id
                && (current.UtcTime - prev.UtcTime).TotalMinutes < 5 && !current.IsFirstUnread;
            bool isMergeToNext = next != null && next.Sender?.User?.Id == current.Sender?.User?.Id
                && (next.UtcTime - current.UtcTime).TotalMinutes < 5 && !next.IsFirstUnread;

            current.IsFirst = !isMergeToPrev;
            current.IsLast = !isMergeToNext;
        }
    }

    /// <summary>
    /// Asks the service to mark the thread read (or only fetch the marker), then applies the
    /// returned marker locally and reports it back to the service.
    /// </summary>
    public async Task AutoMarkThreadAsRead(bool onlyGetMarker = false)
    {
        string lastFirstUnreadMarker = await _messagingService.AutoMarkThreadAsRead(Key, onlyGetMarker);

        SetLocalFirstUnreadMarker(lastFirstUnreadMarker);
        _messagingService.UpdateFirstUnreadMarker(Key, lastFirstUnreadMarker);
    }

    /// <summary>
    /// The unread flag is set before regrouping, because grouping reads IsFirstUnread.
    /// </summary>
    private void SetLocalFirstUnreadMarker(string messageId)
    {
        _firstUnreadMessageId = messageId;
        UpdateLocalFirstUnreadMessage(_firstUnreadMessageId);
        UpdateTimeGrouping();
    }
}
