/*
 * Reads editor chat messages from the offline permanent store, by a single id, by a set of ids, or
 * by creation and modification time.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.Queries;
using LanvaLix.Editor;

namespace Pelberia.Data.Local.Queries;

public class LocalChatMessagesProvider : IDataChatMessagesProvider
{
    private readonly IPermanentStore<ChatMessage> _chatMessagesStore;

    public LocalChatMessagesProvider(IPermanentStoreFactory permanentStoreFactory)
    {
        _chatMessagesStore = permanentStoreFactory.CreateChatMessageStore();
    }

    public Task<ChatMessage> Get(string chatMessageId, CancellationToken cancellation = default)
    {
        return _chatMessagesStore.GetAsync(chatMessageId, cancellation);
    }

    public Task<IEnumerable<ChatMessage>> Get(string[] chatmessageIds, CancellationToken cancellation = default)
    {
        // A message matches when its Id equals any entry of chatmessageIds. The filter is passed
        // straight to the store as a lambda rather than built through ExpressionBuilder.
        return _chatMessagesStore.QueryAsync(c => chatmessageIds.Contains(c.Id), cancellation);
    }

    public Task<IEnumerable<ChatMessage>> Search(ChatMessagesSearchCriteria chatSearchRequest, CancellationToken cancellation = default)
    {
        var queryCriteria = new ExpressionBuilder<ChatMessage>()
            .When(chatSearchRequest.CreatedSince, e => e.Created > chatSearchRequest.CreatedSince)
            .When(chatSearchRequest.ModifiedSince, e => e.Updated > chatSearchRequest.ModifiedSince)
            .Build();
        return _chatMessagesStore.QueryAsync(queryCriteria, cancellation);
    }
}
