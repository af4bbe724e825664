/*
 * Lists the message filters: every message, or only unread ones.
 */
namespace Pelberia.Editor.ViewModel.Panels.Messaging;

public enum MessageFilterType
{
    All,
    Unread
}
