namespace Pelberia.Editor.ViewModel.Services.Messaging;

/// <summary>
/// The newest message of a thread as the thread list shows it: when it was written, the text with
/// the sender's initials in front, and whether the system wrote it.
/// </summary>
public record LastMessageInfo(
    DateTime Created,
    string DisplayTextWithInitials,
    bool IsSystemMessage = false)
{
    public DateTime Timestamp => Created;
}
