/*
 * Offline version of the chat message commands, writing straight to a local permanent store that
 * the factory builds once in the constructor. Create, Update and MarkAsRead all pass their
 * messages to the same Refresh call, and both Delete overloads go to Remove, so no method adds
 * logic of its own.
 */
using Pelberia.Data.Commands;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Editor;

namespace Pelberia.Data.Local.Commands;

public class LocalChatMessagesCommands : IDataChatMessagesCommands
{
    private readonly IPermanentStore<ChatMessage> _chatMessagesStore;

    public LocalChatMessagesCommands(IPermanentStoreFactory permanentStoreFactory)
    {
        _chatMessagesStore = permanentStoreFactory.CreateChatMessageStore();
    }

    public Task Create(ChatMessage chatMessage)
    {
        return _chatMessagesStore.Refresh(chatMessage);
    }

    public Task Create(IEnumerable<ChatMessage> chatMessages)
    {
        return _chatMessagesStore.Refresh(chatMessages);
    }

    public Task Update(ChatMessage chatMessage)
    {
        return _chatMessagesStore.Refresh(chatMessage);
    }

    public Task Update(IEnumerable<ChatMessage> chatMessages)
    {
        return _chatMessagesStore.Refresh(chatMessages);
    }

    public Task Delete(IEnumerable<string> chatMessageIds)
    {
        return _chatMessagesStore.Remove(chatMessageIds);
    }

    public Task Delete(string genericItemId)
    {
        // Wraps the single id in a one-element collection so it shares the batch Remove path.
        return _chatMessagesStore.Remove([genericItemId]);
    }

    public Task MarkAsRead(IEnumerable<ChatMessage> chatMessages)
    {
        return _chatMessagesStore.Refresh(chatMessages);
    }
}
