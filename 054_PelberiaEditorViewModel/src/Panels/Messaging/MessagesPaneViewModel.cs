/*
 * Lists chat threads from the messaging service, filtered by a search text and an All/Unread
 * option and sorted with the newest last message first, then shows the selected thread's messages
 * with an editor for writing or editing them. Filtering runs through a merged stream of throttled
 * filter text and forced refilters, and each new filter resets the selection state. After every
 * list change, TryRestoreThreadSelection picks a pending focused thread, the last selected thread
 * or the first thread. Selecting a thread replaces the messages view model, rewires the editor and
 * may mark the thread read. Media player events keep each thread's playing flag in step.
 */
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Client;
using Pelberia.Data.Utils;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Mvvm;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Services.Interfaces;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Panels.Messaging;
using Pelberia.Editor.ViewModel.Services.Messaging;
using Pelberia.Editor.ViewModel.ViewModel.Main;
using System.Reactive.Disposables;
using Pelberia.Editor.ViewModel.ViewModel.Main.Chat;


namespace Pelberia.Editor.ViewModel.Panels.Messaging;

public sealed partial class MessagesPaneViewModel:PanelBaseViewModel
{
    private readonly IMessagingService _messagingService;
    private readonly IEditAndClipInfoCache _editAndClipInfoCache;
    /// <summary>
    /// Pushing the current text here rebuilds the thread filter without the text throttle; the
    /// filter option, cache info changes and TryFocusThread push to it.
    /// </summary>
    private readonly Subject<string> _forceRefilterSubject = new();
    /// <summary>
    /// Focus requests pass through this subject so they can be delayed before they are applied.
    /// </summary>
    private readonly Subject<ThreadKey> _focusThreadRequestedSubject = new();
    /// <summary>
    /// Kept so the previous thread's edit-request subscription can be disposed when the selection
    /// changes.
    /// </summary>
    private IDisposable? _selectedMessagesEditMessageRequestedSubscription;
    /// <summary>
    /// When true, the next list update selects the first thread. Each refilter sets it, and a focus
    /// request or its first use clears it.
    /// </summary>
    private bool _selectFirstMessageOnLoad = true;
    /// <summary>
    /// Used to restore the selection after list changes. Every refilter clears it, and a new
    /// selection with the same key forces marking as read.
    /// </summary>
    private ThreadKey? _lastSelectedThreadKey;
    /// <summary>
    /// Focus target kept across a forced refilter until TryRestoreThreadSelection applies it.
    /// </summary>
    private ThreadKey? _pendingFocusThreadKey;

    [Reactive]
    public partial ThreadViewModel? SelectedThread { get; set; }

    [Reactive]
    public partial ChatMessagesViewModel? SelectedMessages { get; private set; }

    public LayoutOptionsViewModel LayoutOptions { get; }
    public IObservable<ThreadKey> FocusThreadRequested => _focusThreadRequestedSubject;
    public ReadOnlyObservableCollection<ThreadViewModel> AllThreads { get; }
    public MessageEditorViewModel MessageEditor { get; }

    public override IEnumerable<ContextMenuItemViewModel> ContextMenuItems
    {
        get
        {
            yield return new ContextMenuItemViewModel(
                "Close",
                CloseByUserCommand);
        }
    }

    [Reactive]
    public partial IPlaybackContent? CurrentPlaybackContent { get; set; }

    [Reactive]
    public partial string FilterText { get; set; }

    public IEnumerable<MessageFilterTypeOption> MessageFilterTypeOptions { get; }

    [Reactive]
    public partial MessageFilterTypeOption? SelectedMessageFilterTypeOption { get; set; }

    public ReactiveCommand<ThreadViewModel, Unit> MarkChatAsReadCommand { get; }
    public ReactiveCommand<ThreadViewModel, Unit> PlayClipCommand { get; }
    public ReactiveCommand<Unit, Unit> UndockPanelCommand { get; set; }
    public ReactiveCommand<global::Avalonia.Input.TappedEventArgs, Unit> ListDoubleTapCommand { get; set; }

    public MessagesPaneViewModel(
        PanelPlacement placement,
        AppBroker appBroker,
        InfrastructureBroker infrastructureBroker,
        ContextBroker contextBroker,
        DataBroker dataBroker,
        IMessagingService messagingService,
        IEditAndClipInfoCache editAndClipInfoCache,
        LayoutOptionsViewModel layoutOptions,
        IScopeAccessProvider scopeAccessProvider
    ) : base(placement, appBroker, infrastructureBroker)
    {

        LayoutOptions = layoutOptions;
        Header.Title = "Messages";
        Header.IconResourceName = "Chat";

        IsHeaderBarVisible = false;
        _messagingService = messagingService;
        _editAndClipInfoCache = editAndClipInfoCache;
        MessageFilterTypeOptions =
        [
            new MessageFilterTypeOption(MessageFilterType.All, "All"),
            new MessageFilterTypeOption(MessageFilterType.Unread, "Unread")
        ];
        SelectedMessageFilterTypeOption = MessageFilterTypeOptions.First();

        // Each change of the option forces a refilter with the current text and skips the text
        // throttle.
        this.WhenAnyValue(x => x.SelectedMessageFilterTypeOption)
            .Subscribe(_ => _forceRefilterSubject.OnNext(FilterText))
            .DisposeWith(Disposables);

        MessageEditor = new MessageEditorViewModel(messagingService, contextBroker.UserContext, InfrastructureBroker.EventManager, scopeAccessProvider)
            .DisposeWith(Disposables);
        // Once the user sends or edits a message, the messages list stops following the first
        // unread message.
        MessageEditor.EditSendingOrEditing
            .Subscribe(_ =>
            {
                if (SelectedMessages is null)
                    return;
                SelectedMessages.FollowFirstUnread = false;
            })
            .DisposeWith(Disposables);


        var comparer = SortExpressionComparer<ThreadViewModel>.Descending(static x => x.LastChatMessage.Created);

        // Text changes are throttled by 250 ms on the task pool and brought back to the main
        // thread. Forced refilters join the stream without the throttle.
        var filteredMessageThreadsObservable = Observable.Merge(
                this
                    .WhenAnyValue(x => x.FilterText)
                    .ThrottleWhenNotImmediate(TimeSpan.FromMilliseconds(250),
                        InfrastructureBroker.SchedulerProvider.TaskPool)
                    .ObserveOnMainThread(InfrastructureBroker.SchedulerProvider),
                _forceRefilterSubject
            )
            .Do(_ =>
            {
                // Each new filter resets the selection state, so the next list update selects the
                // first thread of the new list.
                _selectFirstMessageOnLoad = true;
                _lastSelectedThreadKey = null;
            })
            .Select(CreateFilterForThread);

        // Threads pass the predicate, and any without a last message are dropped. Each remaining
        // thread is wrapped once in a ThreadViewModel and updated in place afterwards. The results
        // are sorted into AllThreads, removed view models are disposed, and after each change set
        // the selection is restored.
        _messagingService.Threads
            .Connect()
            .Filter(filteredMessageThreadsObservable)
            .ObserveOnMainThread(InfrastructureBroker.SchedulerProvider)
            .Filter(static x => x.LastMessage != null)
            .TransformWithInlineUpdate(
                model => new ThreadViewModel(_messagingService, editAndClipInfoCache, model.Key, InfrastructureBroker.SchedulerProvider)
                    .TapObject(x => x.UpdateModel(model)),
                (x,  model) => x.UpdateModel(model))
            .SortAndBind(out var allThreads, comparer)
            .DisposeMany()
            .Subscribe(_ => TryRestoreThreadSelection())
            .DisposeWith(Disposables);

        AllThreads = allThreads;

        // A thread shows once its edit and clip are in the cache: each thread asks for them, and
        // each answer filters the threads again.
        editAndClipInfoCache.ThreadInfoChanges
            .Subscribe(_ => _forceRefilterSubject.OnNext(FilterText))
            .DisposeWith(Disposables);
        // Each change set, updates included, asks the cache for info on every changed key. The
        // request is not awaited.
        _messagingService.Threads.Connect()
            .Subscribe(changes => changes.ToList().ForEach(c => editAndClipInfoCache.RequestThreadInfo(c.Key).Forget()))
            .DisposeWith(Disposables);

        this
            .WhenAnyValue(x => x.SelectedThread)
            .ObserveOnMainThread(InfrastructureBroker.SchedulerProvider)
            .SubscribeAsync(async thread =>
            {
                // The old subscription and messages view model are disposed before being replaced,
                // so the previous thread no longer starts message edits.
                _selectedMessagesEditMessageRequestedSubscription?.Dispose();
                SelectedMessages?.Dispose();
                // A messages view model is created even when nothing is selected, with a null key.
                SelectedMessages = new ChatMessagesViewModel(InfrastructureBroker, AppBroker, _messagingService, contextBroker.UserContext, thread?.Key);
                MessageEditor.Key = thread?.Key;
                if (thread is null)
                    return;

                // The edit is looked up in local data. If it is missing, the editor gets no owner
                // and an empty team list.
                var editState = await dataBroker.DataProvider.Edits.Local.Get(thread.Key.EditId);
                MessageEditor.EditOwner = editState is not null ? new UserRefViewModel(editState.Data.User) : null;
                MessageEditor.TeamMembers = editState is not null ? editState.GetSharedWithTeamMembersForEdit(contextBroker.UserContext).ToList() : [];

                // Any message edit in progress is cancelled when the selection changes.
                MessageEditor.CancelEditMessageCommand.ExecuteIfCan();
                _selectedMessagesEditMessageRequestedSubscription = SelectedMessages!.EditMessageRequested.Subscribe(
                    chatMessageViewModel => { MessageEditor.StartEditMessageCommand.ExecuteIfCan(chatMessageViewModel); });

                // True only when the new selection has the same key as the last one and no
                // refilter cleared that key in between.
                var forceThreadClear = _lastSelectedThreadKey == thread.Key;
                _lastSelectedThreadKey = thread.Key;

                // In Unread mode, selecting a thread always marks it read. In All mode, only the
                // same-key case does.
                var markThreadAsRead = SelectedMessageFilterTypeOption.MessageFilterType == MessageFilterType.Unread ||
                                       forceThreadClear;
                SelectedMessages.AutoMarkThreadAsRead(markThreadAsRead).Forget();

            })
            .DisposeWith(Disposables);

        // Focus requests wait 500 ms on the task pool and then run on the main thread.
        FocusThreadRequested
            .Delay(TimeSpan.FromMilliseconds(500), InfrastructureBroker.SchedulerProvider.TaskPool)
            .ObserveOnMainThread(InfrastructureBroker.SchedulerProvider)
            .Subscribe(TryFocusThread)
            .DisposeWith(Disposables);

        EventManager.GetEvent<MediaPlayerContentChangedEvent>()
            .Subscribe(MediaPlayerContentChangedEventHandler, ThreadOption.UIThread)
            .DisposeWith(Disposables);

        // Each change of the playing content recalculates the playing flag on every thread in the
        // list.
        this
            .WhenAnyValue(x => x.CurrentPlaybackContent)
            .ObserveOnMainThread(InfrastructureBroker.SchedulerProvider)
            .Subscribe(_ =>
            {
                RefreshIsPlayingOnAllThreads();
            })
            .DisposeWith(Disposables);

        PlayClipCommand = ReactiveCommand
            .Create<ThreadViewModel>(DoPlayClip)
            .DisposeWith(Disposables);

        // Whether the command can run follows the selected thread's unread state, not the state of
        // the thread passed as the parameter.
        MarkChatAsReadCommand = ReactiveCommand
            .CreateFromTask<ThreadViewModel>(DoMarkChatAsRead, this.WhenAnyValue(x => x.SelectedThread.IsUnread))
            .DisposeWith(Disposables);

        UndockPanelCommand = ReactiveCommand
            .Create(DoUndockPanel, this.WhenAnyValue(x => x.IsDocked))
            .DisposeWith(Disposables);

        ListDoubleTapCommand = ReactiveCommand
            .Create<global::Avalonia.Input.TappedEventArgs>(DoListDoubleTap)
            .DisposeWith(Disposables);

        return;


        // Only the text is captured. The option, availability and cache are read each time the
        // predicate runs, so their changes take effect only on the next refilter.
        Func<ThreadModel, bool> CreateFilterForThread(string text)
        {
            return threadModel =>
            {
                if (SelectedMessageFilterTypeOption.MessageFilterType == MessageFilterType.Unread &&
                    threadModel.IsUnread is false)
                    return false;

                if (!threadModel.IsAvailable)
                    return false;

                var key = threadModel.Key;
                // Threads with no cached edit and clip info stay hidden until ThreadInfoChanges
                // forces a refilter.
                if (!_editAndClipInfoCache.TryGetThreadSubjectInfo(key, out var threadSubjectInfo))
                    return false;

                // The thread is hidden if either its edit or its clip is unavailable.
                if (threadSubjectInfo is
                    { EditInfo.IsAvailable: false } or
                    { ClipInfo.IsAvailable: false })
                {
                    return false;
                }

                // With empty text, every thread that passed the checks above is shown.
                if (string.IsNullOrEmpty(text))
                    return true;

                // The text matches when any word of the edit title or the clip title starts with
                // it. A null title never matches.
                if (threadSubjectInfo.EditInfo.Title?.AnyWordStartsWith(text) == true)
                    return true;
                if (threadSubjectInfo.ClipInfo.Title?.AnyWordStartsWith(text) == true)
                    return true;

                return false;
            };
        }
    }

    private void DoPlayClip(ThreadViewModel link)
    {
        // Does nothing unless the thread has a key.
        if (link is not {Key: not null})
            return;

        (string clipId, string editId) = (link.Key.ClipId, link.Key.EditId);

        // Left or right placement opens the edit floating; any other placement opens it on the
        // right.
        var placement = Placement is PanelPlacement.Left or PanelPlacement.Right
            ? PanelPlacement.Floating
            : PanelPlacement.Right;

        EventManager.Raise<OpenOrFocusEditEvent, OpenOrFocusEditEventArgs>(new OpenOrFocusEditEventArgs(editId, clipId, true, PlaylistOpeningModes.PlayNow, placement));
    }

    private async Task DoMarkChatAsRead(ThreadViewModel thread)
    {
        if (thread is not null)
        {
            await _messagingService.MarkThreadAsRead(thread.Key);
        }
    }

    private void DoListDoubleTap(global::Avalonia.Input.TappedEventArgs args)
    {
        // Only taps whose source is a ContentPresenter bound to a ThreadViewModel play a clip.
        // Other sources are ignored.
        if (args.Source is global::Avalonia.Controls.Presenters.ContentPresenter { DataContext: ThreadViewModel threadViewModel })
        {
            HandleDoubleTap(threadViewModel);
        }
    }

    /// <summary>
    /// Runs the same play action as a list double tap, without needing tap arguments.
    /// </summary>
    internal void HandleDoubleTap(ThreadViewModel threadViewModel)
    {
        DoPlayClip(threadViewModel);
    }

    private void DoUndockPanel()
    {
        // The order is: undock in the pane service, leave the group, mark the pane undocked, then
        // open the dialog that hosts this pane.
        this.AppBroker.PaneService.Undock(PanelId.ToString());
        // The pane leaves its group for a window of its own (the common undocked panel window).
        ParentGroup?.RemovePanel(this);
        SetDocked(false);
        DialogService.NavigateTo(() => DependencyResolver.CreateInstance<CommonUndockedPanelDialogViewModel>(PanelId.ToString(), this));
    }

    public override PanelDescriptor GetDescriptor()
    {
        var panelDescriptor = new PanelDescriptor(Placement);
        // The descriptor id is the hash code of PanelId.
        panelDescriptor.Id = PanelId.GetHashCode();
        panelDescriptor.PlaylistType = new PlaylistType();

        return panelDescriptor;
    }

    public override void Activate()
    {
        base.Activate();
        RaiseActivePanelChangedEvent(false);
    }

    /// <summary>
    /// Clearing the flag stops the next list update from selecting the first thread instead of the
    /// requested one. The selection itself happens after the 500 ms delay.
    /// </summary>
    public void RequestFocusThread(ThreadKey key)
    {
        if (key is null)
            return;
        _selectFirstMessageOnLoad = false;
        _focusThreadRequestedSubject.OnNext(key);
    }

    private void MediaPlayerContentChangedEventHandler(MediaPlayerContentChangedEventArgs args)
    {
        CurrentPlaybackContent = args.NewContent;
    }

    private void TryFocusThread(ThreadKey key)
    {
        if (key is null)
            return;

        // A non-empty filter could hide the thread, so the filter is cleared and a refilter is
        // forced.
        if (string.IsNullOrEmpty(FilterText) is false)
        {
            FilterText = string.Empty;
            // The refiltered list may arrive at once or later on the main thread, so the key is
            // kept for it before the refilter.
            _pendingFocusThreadKey = key;
            _forceRefilterSubject.OnNext(FilterText);
        }

        // This looks at the currently bound list; without a refilter, if the thread isn't there
        // yet, nothing is selected.
        var model = AllThreads.FirstOrDefault(t => t.Key == key);
        if (model is not null)
        {
            SelectedThread = model;
        }
    }

    /// <summary>
    /// The order of precedence is pending focus, then the last selected key, then the first thread.
    /// For example, after a refilter the last key is null and the flag is true, so the newest
    /// thread is selected. The selection handler then stores its key for later updates.
    /// </summary>
    private void TryRestoreThreadSelection()
    {
        // A focus request waiting for a refiltered list is applied once, before anything else.
        if (_pendingFocusThreadKey is not null)
        {
            var focused = AllThreads.FirstOrDefault(t => t.Key == _pendingFocusThreadKey);
            _pendingFocusThreadKey = null;
            _selectFirstMessageOnLoad = false;
            if (focused is not null)
            {
                SelectedThread = focused;
            }
            return;
        }
        // If the last key is set but its thread has gone from the list, nothing is selected; the
        // first-thread branch is not tried.
        if (_lastSelectedThreadKey is not null)
        {
            var t = AllThreads.FirstOrDefault(t => t.Key == _lastSelectedThreadKey);

            if (t is not null)
            {
                SelectedThread = t;
                return;
            }
        }
        else if (_selectFirstMessageOnLoad)
        {
            var t = AllThreads.FirstOrDefault();
            if (t is not null)
            {
                SelectedThread = t;
            }
            // The flag is cleared even when the list is empty, so a later update doesn't select
            // the first thread until a refilter sets it again.
            _selectFirstMessageOnLoad = false;
        }
    }

    private void RefreshIsPlayingOnAllThreads()
    {
        foreach (var thread in AllThreads)
        {
            // A thread is playing only when the content is a customer clip row whose edit id and
            // clip id match the thread's key.
            thread.IsPlayingClip = CurrentPlaybackContent is CustomerClipRowBaseViewModel playbackContent &&
                                   playbackContent.EditId == thread.Key.EditId && playbackContent.Id == thread.Key.ClipId;
        }
    }
}
