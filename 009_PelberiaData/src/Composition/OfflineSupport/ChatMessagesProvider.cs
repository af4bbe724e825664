/*
 * Serves chat messages by passing each query to a flow object along with four delegates: a read
 * from the local provider, a read from the remote provider, an update of the permanent
 * chat-message store, and a step that merges recorded offline changes into the result. Get by one
 * id, Get by several ids and Search all follow this pattern. The merge steps read change sets
 * through the offline guard, log a failed read, and then return the unmerged result. Search also
 * turns its date bounds into predicates, so only matching change sets are merged.
 */
using Pelberia.Data.OfflineSupport;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Editor;
using Pelberia.Client.Data.Composition.OfflineSupport.Helpers;
using Pelberia.Data.Queries;
using Pelberia.Data.Local.Storage;
using Pelberia.Data.Local;

namespace Pelberia.Data.Composition.OfflineSupport
{
    internal class ChatMessagesProvider : IDataChatMessagesProvider
    {
        private readonly IDataChatMessagesProvider _localProvider;
        private readonly IDataChatMessagesProvider _webProvider;
        private readonly IPermanentStore<ChatMessage> _chatMessageStore;

        private readonly IChangesFilter<ChatMessage> _changesFilter;
        private readonly IFlow _flow;
        private readonly IOffline _offline;

        public ChatMessagesProvider(IDataChatMessagesProvider localProvider, IDataChatMessagesProvider webProvider, IPermanentStoreFactory permanentStoreFactory, IChangesStoreFactory changesStoreFactory, IFlow flow, IOffline offline)
        {
            _localProvider = localProvider;
            _webProvider = webProvider;
            _flow = flow;
            _offline = offline;

            // Both stores are built once per instance from the factories, and the changes filter
            // wraps the chat-message change store.
            _chatMessageStore = permanentStoreFactory.CreateChatMessageStore();
            _changesFilter = ChangesFilterFactory.CreateChatMessageChangesFilter(changesStoreFactory.CreateChatMessageChangesStore());
        }

        /// <summary>
        /// These explicit interface members expose the underlying providers, so callers can query
        /// one side directly without the flow or the merge.
        /// </summary>
        IDataChatMessagesProvider IDataChatMessagesProvider.Local => _localProvider;
        IDataChatMessagesProvider IDataChatMessagesProvider.Remote => _webProvider;

        public Task<ChatMessage> Get(string chatMessageId, CancellationToken cancellation = default)
        {
            return _flow.ProcessQuery(
                offlineTsk: async cancel => await _localProvider.Get(chatMessageId, cancel).ConfigureAwait(false),
                onlineTsk: async cancel => await _webProvider.Get(chatMessageId, cancel).ConfigureAwait(false),
                offlineUpdate: chatMessage => _chatMessageStore.Refresh(chatMessage.OnlineResult.Result, cancellation),
                mergeOfflineChanges: async context =>
                {
                    // The result starts as the flow's result and is returned unchanged unless
                    // changes for this id are found.
                    var result = context.Result;
                    // The change read runs inside TryQuery, whose outcome is checked through
                    // Success, Error and Result rather than by catching here.
                    var attemptResult = await _offline.TryQuery(async () => await _changesFilter.Get(chatMessageId)).ConfigureAwait(false);
                    if (!attemptResult.Success)
                    {
                        Logger.Warning(attemptResult.Error, $"Failed to apply changes for ChatMessageId: '{chatMessageId}'");
                    }

                    // Changes are applied only when the read succeeded and returned at least one
                    // change set; a null or empty result leaves the message as it was.
                    if (attemptResult.Success && attemptResult.Result != null && attemptResult.Result.Any())
                    {
                        result = MergingStrategies.ApplyChanges(result, attemptResult.Result!);
                    }

                    return result;
                },
                cancellation);
        }

        public Task<IEnumerable<ChatMessage>> Get(string[] chatmessageIds, CancellationToken cancellation = default)
        {
            return _flow.ProcessQuery(
                offlineTsk: async cancel => await _localProvider.Get(chatmessageIds, cancel).ConfigureAwait(false),
                onlineTsk: async cancel => await _webProvider.Get(chatmessageIds, cancel).ConfigureAwait(false),
                offlineUpdate: chatMessage => _chatMessageStore.Refresh(chatMessage.OnlineResult.Result, cancellation),
                mergeOfflineChanges: async context => await ApplyChatMessagesChanges(context.Result),
                cancellation);
        }

        public Task<IEnumerable<ChatMessage>> Search(ChatMessagesSearchCriteria chatSearchRequest, CancellationToken cancellation = default)
        {
            return _flow.ProcessQuery(
                offlineTsk: async cancel => await _localProvider.Search(chatSearchRequest, cancel).ConfigureAwait(false),
                onlineTsk: async cancel => await _webProvider.Search(chatSearchRequest, cancel).ConfigureAwait(false),
                offlineUpdate: chatMessages => _chatMessageStore.OfflineUpdate(chatMessages, cancellation),
                mergeOfflineChanges: async context => await ApplyChatMessagesChanges(context.Result, chatSearchRequest),
                cancellation);
        }

        private async Task<List<ChatMessage>> ApplyChatMessagesChanges(IEnumerable<ChatMessage> chatMessages, ChatMessagesSearchCriteria chatSearchRequest)
        {
            // Each search bound adds one predicate. With no bounds the list stays empty, so All
            // returns true and every change set passes.
            List<Func<ChangeSet<ChatMessage>, bool>> filters = new();

            if (chatSearchRequest.CreatedSince.HasValue)
            {
                // Keeps a change set only if the last state's Created value is set and strictly
                // later than CreatedSince; a missing Created excludes it.
                filters.Add(group => group.GetEntityLastState()?.Created is not null && chatSearchRequest.CreatedSince is not null && group.GetEntityLastState()?.Created > chatSearchRequest?.CreatedSince);
            }

            if (chatSearchRequest.ModifiedSince.HasValue)
            {
                // The last state must cast to ApiEntity and have an Updated value later than
                // ModifiedSince; a state that fails the cast gives null and is excluded.
                filters.Add(group => (group.GetEntityLastState() as ApiEntity)?.Updated is not null && chatSearchRequest.ModifiedSince is not null && (group.GetEntityLastState() as ApiEntity)?.Updated > chatSearchRequest?.ModifiedSince);
            }

            return await ApplyChatMessagesChanges(chatMessages, filters);
        }

        private async Task<List<ChatMessage>> ApplyChatMessagesChanges(IEnumerable<ChatMessage> chatMessages)
        {
            // An empty predicate list places no restriction on which change sets are merged.
            return await ApplyChatMessagesChanges(chatMessages, new List<Func<ChangeSet<ChatMessage>, bool>>());
        }

        private async Task<List<ChatMessage>> ApplyChatMessagesChanges(IEnumerable<ChatMessage> chatMessages, List<Func<ChangeSet<ChatMessage>, bool>> filters)
        {
            // Messages are keyed by Id so changes can be matched to them; ToDictionary throws if
            // two messages share an Id.
            IDictionary<string, ChatMessage> chatMessagesDictionary = chatMessages.ToDictionary(e => e.Id, e => e);
            // Predicates are combined with AND. When both bounds are set, a change set must be
            // both created and updated after them.
            Func<ChangeSet<ChatMessage>, bool> filter = group => filters.All(predicate => predicate(group));
            var attemptResult = await _offline.TryQuery(async () => await _changesFilter.GetAll(filter).ConfigureAwait(false)).ConfigureAwait(false);
            // A null attempt is neither logged nor merged, so the messages come back unchanged.
            if (attemptResult?.Success == false)
            {
                Logger.Warning(attemptResult.Error, $"Failed to apply changes to ChatMessages");
            }
            if (attemptResult != null && attemptResult.Success && attemptResult.Result != null)
            {
                chatMessagesDictionary = MergingStrategies.ApplyChanges(chatMessagesDictionary, attemptResult.Result!);
            }

            // Returns the merged values as a new list.
            return chatMessagesDictionary.Values.ToList();
        }
    }

}
