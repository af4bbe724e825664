/*
 * Reads chat messages from the Editor chat-message commands of an ISynergyClient, either one by id
 * or many at once by id list or search criteria. The multi-item reads go through
 * PagedResponseExtensions.ReadAll. ReadAll calls back with the count already read, and each
 * callback asks for the next page of at most MaxMessagesPerRequest items.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Client.Data.Web.Utils;
using Pelberia.Client;
using LanvaLix.Editor;
using LanvaLix;

namespace Pelberia.Data.Web.Queries
{
    public class WebChatMessagesProvider : Data.Queries.IDataChatMessagesProvider
    {
        /// <summary>
        /// Page size for every paged request sent by the two multi-item reads.
        /// </summary>
        private const int MaxMessagesPerRequest = 5000;
        private readonly Func<CancellationToken, ISynergyClient> _clientFactory;
        /// <summary>
        /// Turns the caller's token into the token passed to a request. It is called once per
        /// request, so each page gets its own derived token.
        /// </summary>
        private readonly Func<CancellationToken, CancellationToken> _ctsFactory;

        public WebChatMessagesProvider(Func<CancellationToken, ISynergyClient> clientFactory, Func<CancellationToken, CancellationToken> ctsFactory)
        {
            _clientFactory = clientFactory;
            _ctsFactory = ctsFactory;
        }

        public async Task<ChatMessage> Get(string chatMessageId, CancellationToken cancellation = default(CancellationToken))
        {
            var ct = _ctsFactory(cancellation);
            // The client is built from the caller's token, while the request itself uses the
            // derived one. The response is checked by ServiceResponseChecker before Result is
            // read.
            var response = await _clientFactory(cancellation).Editor.ChatMessageCommands.Get(chatMessageId, ct);

            ServiceResponseChecker.ThrowIfFailedWhile(response, "retrieving chatmessage item");

            return response.Result;
        }

        public async Task<IEnumerable<ChatMessage>> Get(string[] chatmessageIds, CancellationToken cancellation = default(CancellationToken))
        {
            var client = _clientFactory(cancellation);

            return await PagedResponseExtensions.ReadAll(
                "retrieving chat messages",
                async alreadyRead => await client.Editor.ChatMessageCommands.Get(chatmessageIds, alreadyRead, MaxMessagesPerRequest, _ctsFactory(cancellation)),
                new GenericDataModelComparer());
        }

        public async Task<IEnumerable<ChatMessage>> Search(ChatMessagesSearchCriteria chatSearchRequest, CancellationToken cancellation = default(CancellationToken))
        {
            var client = _clientFactory(cancellation);

            return await PagedResponseExtensions.ReadAll(
                "retrieving chat messages",
                async alreadyRead =>
                {
                    // This overwrites Skip and Take on the caller's own criteria object, so after
                    // the call it holds the values of the last page requested. For example, when
                    // ReadAll passes 5000, the request asks for up to 5000 items starting at item
                    // 5000.
                    chatSearchRequest.Skip = alreadyRead;
                    chatSearchRequest.Take = MaxMessagesPerRequest;
                    return await client.Editor.ChatMessageCommands.Search(chatSearchRequest, null, null, _ctsFactory(cancellation));
                },
                new GenericDataModelComparer());
        }
    }
}
