/*
 * Keeps chat messages in a DynamicData cache keyed by message id and derives two caches from it:
 * threads keyed by edit and clip, and per-edit statistics keyed by edit id. Nothing is cached or
 * derived until Start runs. Start subscribes the rebuild to message changes, feeds change notices
 * from the aggregator into the cache, and loads messages. Each mutating method writes through the
 * data aggregator first and then pushes the changed messages into the cache, which rebuilds the
 * affected threads.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using DynamicData;
using LanvaLix.Editor;
using Pelberia.Data;
using Pelberia.Data.Commands;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.Queries;

namespace Pelberia.Editor.ViewModel.Services.Messaging;

/// <summary>
/// Keeps the chat messages of the data layer in a cache and derives the threads (one per edit and
/// clip) and each edit's statistics from it; changes go through the data aggregator.
/// </summary>
public class MessagingService : IMessagingService, IDisposable
{
    private readonly IDataProvider _dataProvider;
    private readonly IDataAggregator _dataAggregator;
    private readonly IdFactory _idFactory;
    private readonly IUserContext _userContext;
    private readonly SourceCache<ChatMessage, string> _messages = new(m => m.Id);
    private readonly SourceCache<ThreadModel, ThreadKey> _threads = new(t => t.Key);
    private readonly SourceCache<EditMessageStats, string> _editStats = new(s => s.EditId);
    /// <summary>
    /// Emits only from MarkMessageAsUnread and UpdateFirstUnreadMarker; as a plain subject it
    /// replays nothing, so a late subscriber misses earlier markers.
    /// </summary>
    private readonly Subject<ThreadReadMarker> _readMarkers = new();
    private readonly CompositeDisposable _disposables = new();

    public MessagingService(IDataProvider dataProvider, IDataAggregator dataAggregator, IdFactory idFactory, IUserContext userContext)
    {
        _userContext = userContext;
        _dataProvider = dataProvider;
        _dataAggregator = dataAggregator;
        _idFactory = idFactory;
    }

    public IObservableCache<ChatMessage, string> Messages => _messages;
    public IObservableCache<ThreadModel, ThreadKey> Threads => _threads;
    public IObservableCache<EditMessageStats, string> EditMessageStats => _editStats;
    public IObservable<ThreadReadMarker> ThreadReadMarkerChanges => _readMarkers;

    public void Start()
    {
        // Every change of a message rebuilds the threads it belongs to.
        _messages.Connect()
            .Subscribe(changes => Rebuild(changes.Select(c => KeyOf(c.Current)).Distinct().ToArray()))
            .DisposeWith(_disposables);

        // A deleted message is reported carrying only its id: it leaves the cache.
        _dataAggregator.ChatMessageChanges?
            .Subscribe(m => { if (m.EditId == null) _messages.RemoveKey(m.Id); else _messages.AddOrUpdate(m); })
            .DisposeWith(_disposables);

        // The load is not awaited; its messages reach the threads through AddOrUpdate and the
        // subscription above.
        Load().Forget();
        // The service starts before anyone signs in: each signed-in user's messages load then.
        _userContext.Loaded += () => Load().Forget();
    }

    private async Task Load()
    {
        var messages = await _dataProvider.ChatMessages.Search(new ChatMessagesSearchCriteria()).ConfigureAwait(false);
        _messages.AddOrUpdate(messages);
    }

    private static ThreadKey KeyOf(ChatMessage message) => new(message.EditId, message.ClipId);

    /// <summary>
    /// Scans every cached message on each call and sorts by Created ascending, so the last element
    /// is the newest.
    /// </summary>
    private ChatMessage[] MessagesOf(ThreadKey key) =>
        _messages.Items.Where(m => KeyOf(m) == key).OrderBy(m => m.Created).ToArray();

    private void Rebuild(ThreadKey[] keys)
    {
        foreach (var key in keys)
        {
            var messages = MessagesOf(key);
            if (messages.Length == 0)
            {
                _threads.RemoveKey(key);
                continue;
            }

            var last = messages[^1];
            // Example: a thread of three messages where one is not read by the current user gives
            // a count of 3, an unread count of 1, and the third message as its last message.
            _threads.AddOrUpdate(new ThreadModel(key, messages.Length, messages.Count(m => !m.IsReadByCurrentUser),
                new LastMessageInfo(last.Created, last.Text)));
        }

        // Runs after the thread loop because it reads the updated thread cache; a thread without a
        // clip is stored under the empty-string key.
        foreach (var editId in keys.Select(k => k.EditId).Distinct())
        {
            var clipStats = _threads.Items.Where(t => t.Key.EditId == editId)
                .ToDictionary(t => t.Key.ClipId ?? string.Empty, t => t);
            if (clipStats.Count == 0)
                _editStats.RemoveKey(editId);
            else
                _editStats.AddOrUpdate(new EditMessageStats(editId, clipStats));
        }
    }

    public async Task SendMessage(ThreadKey key, string body)
    {
        // The sender's own message starts as read, so it adds nothing to the unread count.
        var message = new ChatMessage
        {
            Id = _idFactory.CreateId(),
            Text = body,
            Created = DateTime.UtcNow,
            EditId = key.EditId,
            ClipId = key.ClipId,
            IsReadByCurrentUser = true
        };
        // The message enters the cache only after Create succeeds; if Create throws, the cache is
        // left unchanged.
        await _dataAggregator.ChatMessages.Create(message).ConfigureAwait(false);
        _messages.AddOrUpdate(message);
    }

    public Task EditMessage(string messageId, string newContent) =>
        Change(messageId, m => { m.Text = newContent; m.IsEdited = true; });

    public async Task DeleteMessage(string messageId)
    {
        await _dataAggregator.ChatMessages.Delete(messageId).ConfigureAwait(false);
        _messages.RemoveKey(messageId);
    }

    public Task UndeleteMessage(string messageId) => Change(messageId, m => m.IsHidden = false);

    /// <summary>
    /// The message and the ones after it in its thread become unread, and it becomes the thread's
    /// read marker.
    /// </summary>
    public async Task MarkMessageAsUnread(string messageId)
    {
        var message = _messages.Lookup(messageId);
        if (!message.HasValue) return;

        var key = KeyOf(message.Value);
        // Includes every message created at or after the target's time. Example: with messages at
        // 10:00, 10:05 and 10:10, marking the 10:05 one unread changes the 10:05 and 10:10
        // messages.
        var changed = MessagesOf(key).Where(m => m.Created >= message.Value.Created).ToArray();
        foreach (var m in changed)
            m.IsReadByCurrentUser = false;

        await _dataAggregator.ChatMessages.Update(changed).ConfigureAwait(false);
        _messages.AddOrUpdate(changed);
        // The marker is published after the aggregator update and the cache update.
        _readMarkers.OnNext(new ThreadReadMarker(key, messageId));
    }

    public EditMessageStats GetMessageStatsForEdit(string editId)
    {
        var stats = _editStats.Lookup(editId);
        // Never returns null; an edit without threads gets the shared Empty instance.
        return stats.HasValue ? stats.Value : Messaging.EditMessageStats.Empty;
    }

    public async Task MarkThreadAsRead(ThreadKey key)
    {
        var unread = MessagesOf(key).Where(m => !m.IsReadByCurrentUser).ToArray();
        // Returning early avoids an aggregator call when nothing is unread.
        if (unread.Length == 0) return;

        await _dataAggregator.ChatMessages.MarkAsRead(unread).ConfigureAwait(false);
        // The flags change only after MarkAsRead succeeds.
        foreach (var m in unread)
            m.IsReadByCurrentUser = true;
        _messages.AddOrUpdate(unread);
    }

    /// <summary>
    /// Returns the first unread message of the thread (null when all are read) and, unless only
    /// the marker is asked for, marks the thread as read.
    /// </summary>
    public async Task<string> AutoMarkThreadAsRead(ThreadKey key, bool onlyGetMarker = false)
    {
        // This is the earliest unread message by Created, because MessagesOf sorts ascending.
        var firstUnread = MessagesOf(key).FirstOrDefault(m => !m.IsReadByCurrentUser);
        if (firstUnread is null) return null;

        if (!onlyGetMarker)
            await MarkThreadAsRead(key).ConfigureAwait(false);
        return firstUnread.Id;
    }

    public void UpdateFirstUnreadMarker(ThreadKey key, string firstUnreadMessageId) =>
        _readMarkers.OnNext(new ThreadReadMarker(key, firstUnreadMessageId));

    private async Task Change(string messageId, Action<ChatMessage> change)
    {
        var message = _messages.Lookup(messageId);
        // An id that is not in the cache is ignored, and nothing is written.
        if (!message.HasValue) return;

        // Changes the cached instance itself; AddOrUpdate then re-emits it so that its thread is
        // rebuilt.
        change(message.Value);
        await _dataAggregator.ChatMessages.Update(message.Value).ConfigureAwait(false);
        _messages.AddOrUpdate(message.Value);
    }

    public void Dispose()
    {
        // The subscriptions are disposed before the caches they read and write.
        _disposables.Dispose();
        _messages.Dispose();
        _threads.Dispose();
        _editStats.Dispose();
        _readMarkers.Dispose();
    }
}
