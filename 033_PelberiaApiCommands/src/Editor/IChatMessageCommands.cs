/*
 * Adds to the read-write chat message commands a mark-as-read request and a paged search over
 * messages.
 */
using System.Threading;
using System.Threading.Tasks;

using LanvaLix;
using LanvaLix.Editor;

namespace Pelberia.Api.Commands.Editor
{
    public interface IChatMessageCommands : IReadWriteCommands<ChatMessage>
    {
        Task<Response> MarkAsRead(MarkAsReadRequest request, CancellationToken cancellationToken = default);

        /// <summary>
        /// Filters travel in a criteria object, and paging is passed separately.
        /// </summary>
        Task<PagedResponse<ChatMessage>> Search(ChatMessagesSearchCriteria searchParams,
            int? skip = null, int? take = null, CancellationToken cancellationToken = default);
    }
}
