/*
 * Runs a visitor on chat messages before they are created and passes every other command straight
 * to the wrapped commands. Only the two Create methods visit; updates, deletes and MarkAsRead are
 * forwarded untouched.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Pelberia.Data.Commands;
using Pelberia.Data.Composition.Decorators;
using LanvaLix.Editor;

namespace Pelberia.Data.Composition.CommandsDecorators;

class ChatMessagesPreCommandsDecorator : IDataChatMessagesCommands
{
    private readonly IDataChatMessagesCommands _decoratedCommands;
    private readonly IArgumentVisitor<ChatMessage> _chatMessageCreateVisitor;

    public ChatMessagesPreCommandsDecorator(
        IDataChatMessagesCommands decoratedCommands,
        IArgumentVisitor<ChatMessage> chatMessageCreateVisitor)
    {
        _decoratedCommands = decoratedCommands;
        _chatMessageCreateVisitor = chatMessageCreateVisitor;
    }

    public Task Create(ChatMessage chatMessage)
    {
        // This method is not async, so an exception from the visitor reaches the caller directly
        // instead of through the returned task, and the wrapped Create is never called.
        _chatMessageCreateVisitor.Visit(chatMessage);

        return _decoratedCommands.Create(chatMessage);
    }

    public Task Create(IEnumerable<ChatMessage> chatMessages)
    {
        // All messages are visited before the wrapped batch Create starts, so a throw on any one
        // of them stops the whole batch.
        foreach (var chatMessage in chatMessages)
        {
            _chatMessageCreateVisitor.Visit(chatMessage);
        }

        return _decoratedCommands.Create(chatMessages);
    }

    public Task Update(ChatMessage chatMessage)
    {
        return _decoratedCommands.Update(chatMessage);
    }

    public Task Update(IEnumerable<ChatMessage> chatMessages)
    {
        return _decoratedCommands.Update(chatMessages);
    }

    public async Task Delete(IEnumerable<string> chatMessageIds)
    {
        await _decoratedCommands.Delete(chatMessageIds);
    }

    public Task Delete(string chatMessageId)
    {
        return _decoratedCommands.Delete(chatMessageId);
    }

    public Task MarkAsRead(IEnumerable<ChatMessage> chatMessages)
    {
        return _decoratedCommands.MarkAsRead(chatMessages);
    }
}
