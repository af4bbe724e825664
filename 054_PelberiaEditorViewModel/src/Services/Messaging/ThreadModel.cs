/*
 * Summarises a thread's message counts and its latest message; the thread counts as unread
 * whenever UnreadMessages is above zero.
 */
namespace Pelberia.Editor.ViewModel.Services.Messaging;

public record ThreadModel(
    ThreadKey Key,
    int TotalMessages,
    int UnreadMessages,
    LastMessageInfo LastMessage,
    bool IsAvailable = true
)
{
    public bool IsUnread => UnreadMessages > 0;
}
