/*
 * Wraps a chat messages provider where only Search goes through the decorator, while both Get
 * overloads and the Local and Remote views return the wrapped provider's results directly.
 */
using Pelberia.Data.Composition.Decorators;
using Pelberia.Data.Queries;
using LanvaLix.Editor;

namespace Pelberia.Data.Composition.QueriesDecoratos;

internal class ChatMessagesProviderDecorator : IDataChatMessagesProvider
{
    private IDataChatMessagesProvider _decoratedProvider;
    private IDecorator _decorator;

    public ChatMessagesProviderDecorator(IDataChatMessagesProvider decoratedProvider, IDecorator decorator)
    {
        _decoratedProvider = decoratedProvider;
        _decorator = decorator;
    }

    /// <summary>
    /// These explicit implementations hand out the wrapped provider's own Local and Remote, so
    /// calls made through them bypass this decorator.
    /// </summary>
    IDataChatMessagesProvider IDataChatMessagesProvider.Local => _decoratedProvider.Local;

    IDataChatMessagesProvider IDataChatMessagesProvider.Remote => _decoratedProvider.Remote;

    /// <summary>
    /// Single and batch lookups are forwarded without the decorator.
    /// </summary>
    public Task<ChatMessage?> Get(string chatMessageId, CancellationToken cancellation = default)
        => _decoratedProvider.Get(chatMessageId, cancellation);

    public Task<IEnumerable<ChatMessage>> Get(string[] chatmessageIds, CancellationToken cancellation = default)
        => _decoratedProvider.Get(chatmessageIds, cancellation);

    public Task<IEnumerable<ChatMessage>> Search(ChatMessagesSearchCriteria chatSearchRequest, CancellationToken cancellation = default)
        => _decorator.Decorate(_decoratedProvider.Search(chatSearchRequest, cancellation));
}
