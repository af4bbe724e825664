/*
 * Reads chat messages by one id, by several ids or by search criteria, all asynchronously and
 * cancellable.
 */
using LanvaLix.Editor;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Data.Queries
{
	public interface IDataChatMessagesProvider
	{
		Task<ChatMessage> Get(string chatMessageId, CancellationToken cancellation = default);
		Task<IEnumerable<ChatMessage>> Get(string[] chatmessageIds, CancellationToken cancellation = default);
		Task<IEnumerable<ChatMessage>> Search(ChatMessagesSearchCriteria chatSearchRequest, CancellationToken cancellation = default);

		/// <summary>
		/// These default members throw NotImplementedException unless an implementing type supplies
		/// its own Local or Remote.
		/// </summary>
		IDataChatMessagesProvider Local => throw new System.NotImplementedException();
		IDataChatMessagesProvider Remote => throw new System.NotImplementedException();
	}
}
