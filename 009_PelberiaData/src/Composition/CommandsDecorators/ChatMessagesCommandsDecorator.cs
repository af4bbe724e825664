/*
 * Wraps chat message commands and runs a visitor on each affected message after the wrapped
 * command has completed. If that command throws, the await rethrows and no message is visited.
 * Batch methods visit messages in sequence order, and the visitor receives the same objects that
 * were passed in.
 */
using Pelberia.Data.Composition.Decorators;
using Pelberia.Data.Commands;
using System.Collections.Generic;
using System.Threading.Tasks;
using LanvaLix.Editor;

namespace Pelberia.Data.Composition.CommandsDecorators;

class ChatMessagesCommandsDecorator : IDataChatMessagesCommands
{
    private readonly IDataChatMessagesCommands _decoratedCommands;
    private readonly IArgumentVisitor<ChatMessage> _chatMessageVisitor;

    public ChatMessagesCommandsDecorator(
        IDataChatMessagesCommands decoratedCommands,
        IArgumentVisitor<ChatMessage> visitor)
    {
        _decoratedCommands = decoratedCommands;
        _chatMessageVisitor = visitor;
    }

    public async Task Create(ChatMessage chatMessage)
    {
        await _decoratedCommands.Create(chatMessage);
        _chatMessageVisitor.Visit(chatMessage);
    }

    public async Task Create(IEnumerable<ChatMessage> chatMessages)
    {
        await _decoratedCommands.Create(chatMessages);
        // The sequence is enumerated again here after the wrapped command has used it, so a lazily
        // built sequence is evaluated a second time.
        foreach (var chatMessage in chatMessages)
        {
            _chatMessageVisitor.Visit(chatMessage);
        }
    }

    public async Task Update(ChatMessage chatMessage)
    {
        await _decoratedCommands.Update(chatMessage);
        _chatMessageVisitor.Visit(chatMessage);
    }

    public async Task Update(IEnumerable<ChatMessage> chatMessages)
    {
        await _decoratedCommands.Update(chatMessages);
        foreach (var chatMessage in chatMessages)
        {
            _chatMessageVisitor.Visit(chatMessage);
        }
    }

    public async Task Delete(string chatMessageId)
    {
        await _decoratedCommands.Delete(chatMessageId);
        // Delete has only an id, so the visitor receives a new ChatMessage with only Id set.
        _chatMessageVisitor.Visit(new ChatMessage { Id = chatMessageId });
    }

    public async Task Delete(IEnumerable<string> chatMessageIds)
    {
        await _decoratedCommands.Delete(chatMessageIds);
        foreach (var chatMessageId in chatMessageIds)
        {
            // Each id becomes its own id-only ChatMessage, giving one visit per id, duplicates
            // included.
            _chatMessageVisitor.Visit(new ChatMessage { Id = chatMessageId });
        }
    }

    public async Task MarkAsRead(IEnumerable<ChatMessage> chatMessages)
    {
        await _decoratedCommands.MarkAsRead(chatMessages);
        foreach (var chatMessage in chatMessages)
        {
            _chatMessageVisitor.Visit(chatMessage);
        }
    }
}
