/*
 * Exposes the text of a chat's last message.
 */
namespace Pelberia.Editor.Model.Interfaces;

public interface IChat
{
    public string LastMessageText { get; }
}
