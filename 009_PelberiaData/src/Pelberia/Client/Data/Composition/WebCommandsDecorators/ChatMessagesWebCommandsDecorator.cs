/*
 * Wraps chat message commands so that updates and mark-as-read first check the chat message
 * changes store. They throw when a message still has an Add change without a Delete, while creates
 * and deletes pass straight through. Each check runs per message before the wrapped command is
 * called, so one failing message stops the whole batch before anything is sent.
 */
using Pelberia.Data.Commands;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Editor;

namespace Pelberia.Client.Data.Composition.WebCommandsDecorators;

internal class ChatMessagesWebCommandsDecorator(
    IDataChatMessagesCommands decoratedCommands,
    IChangesStoreFactory changesStoreFactory)
    : BaseWebCommandsDecorator, IDataChatMessagesCommands
{
    private readonly IDataChatMessagesCommands _decoratedCommands = decoratedCommands;
    private readonly IChangesStore<ChatMessage> _chatMessageChangesStore = changesStoreFactory.CreateChatMessageChangesStore();

    public Task Create(ChatMessage chatMessage) => _decoratedCommands.Create(chatMessage);

    public Task Create(IEnumerable<ChatMessage> chatMessages) => _decoratedCommands.Create(chatMessages);

    public async Task Update(ChatMessage chatMessage)
    {
        await ThrowIfHasAddChange(_chatMessageChangesStore, chatMessage.Id);
        await _decoratedCommands.Update(chatMessage);
    }

    public async Task Update(IEnumerable<ChatMessage> chatMessages)
    {
        foreach (var c in chatMessages)
        {
            await ThrowIfHasAddChange(_chatMessageChangesStore, c.Id);
        }
        await _decoratedCommands.Update(chatMessages);
    }

    public Task Delete(IEnumerable<string> chatMessageIds) => _decoratedCommands.Delete(chatMessageIds);

    public Task Delete(string chatMessageId) => _decoratedCommands.Delete(chatMessageId);

    public async Task MarkAsRead(IEnumerable<ChatMessage> chatMessages)
    {
        // A null sequence skips the checks but is still passed on unchanged to the wrapped
        // MarkAsRead.
        foreach (var c in chatMessages ?? Array.Empty<ChatMessage>())
        {
            await ThrowIfHasAddChange(_chatMessageChangesStore, c.Id);
        }
        await _decoratedCommands.MarkAsRead(chatMessages);
    }
}
