using DynamicData;
using LanvaLix.Editor;

namespace Pelberia.Editor.ViewModel.Services.Messaging;

/// <summary>
/// Messaging on chat threads, exposed as live caches.
/// </summary>
public interface IMessagingService
{
    /// <summary>
    /// Gets a cache of all the messages in the service.
    /// </summary>
    public IObservableCache<ChatMessage, string> Messages { get; }

    /// <summary>
    /// Threads keyed by ThreadKey.
    /// </summary>
    public IObservableCache<ThreadModel, ThreadKey> Threads { get; }

    /// <summary>
    /// Message statistics for each edit, keyed by edit id.
    /// </summary>
    public IObservableCache<EditMessageStats, string> EditMessageStats { get; }
    /// <summary>
    /// Emits a value when a thread's read marker moves.
    /// </summary>
    public IObservable<ThreadReadMarker> ThreadReadMarkerChanges { get; }

    /// <summary>
    /// Starts the service; call it before relying on the caches.
    /// </summary>
    void Start();

    /// <summary>
    /// Sends a new message.
    /// </summary>
    public Task SendMessage(ThreadKey key, string body);

    /// <summary>
    /// Edits an existing message.
    /// </summary>
    public Task EditMessage(string messageId, string newContent);

    /// <summary>
    /// Permanently deletes a message. (not undoable)
    /// </summary>
    public Task DeleteMessage(string messageId);

    /// <summary>
    /// Undeletes a soft deleted message.
    /// </summary>
    public Task UndeleteMessage(string messageId);
    
    /// <summary>
    /// Marks thread as unread.
    /// </summary>
    public Task MarkMessageAsUnread(string messageId);
    
    /// <summary>
    /// Returns statistics for messages about a specific edit
    /// </summary>
    EditMessageStats GetMessageStatsForEdit(string editId);

    /// <summary>
    /// Marks a thread as read up to the latest message.
    /// </summary>
    public Task MarkThreadAsRead(ThreadKey key);

    /// <summary>
    /// Automatically marks a thread as read if user is within the thread, and there are no new messages
    /// since last mark. Returns the message ID if there is a new marker set, and returns null if not.
    /// If <paramref name="onlyGetMarker"/> is true, the marker is not saved to the backend, but just returned.
    /// </summary>
    public Task<string> AutoMarkThreadAsRead(ThreadKey key, bool onlyGetMarker = false);

    /// <summary>
    /// Updates the first unread marker for this message thread. Used for when receiving realtime notifications.
    /// </summary>
    public void UpdateFirstUnreadMarker(ThreadKey key, string firstUnreadMessageId);
}
