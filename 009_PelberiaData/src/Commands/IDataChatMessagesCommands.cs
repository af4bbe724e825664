/*
 * Chat message commands in single and batch forms, deletion by id; MarkAsRead takes only a
 * collection.
 */
using LanvaLix.Editor;

namespace Pelberia.Data.Commands;

public interface IDataChatMessagesCommands
{
	Task Create(ChatMessage chatMessage);

	Task Create(IEnumerable<ChatMessage> chatMessages);

	Task Update(ChatMessage chatMessage);

	Task Update(IEnumerable<ChatMessage> chatMessages);

	Task Delete(IEnumerable<string> chatMessageIds);
    Task Delete(string chatMessageId);
    Task MarkAsRead(IEnumerable<ChatMessage> chatMessages);
}
