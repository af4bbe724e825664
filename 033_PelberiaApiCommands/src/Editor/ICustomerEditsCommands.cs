/*
 * Declares the customer edit operations on top of the generic read-write commands for
 * CustomerEdit, adding sending, sharing, restoring, copying, reordering, folders, favorites and
 * several paged queries. Every method is asynchronous and takes a CancellationToken that defaults
 * to none, so callers may omit it. Bulk methods take collections of edit ids and return a
 * Response, while list queries return a PagedResponse. Several setters return a bare Task and so
 * give callers no Response to inspect.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Editor;
using LanvaLix.Security;

namespace Pelberia.Api.Commands.Editor
{
    public interface ICustomerEditsCommands : IReadWriteCommands<CustomerEdit>
    {
        Task SendEdit(SendEditRequest request, CancellationToken cancellationToken = default);
        Task<IList<UserRef>> GetSendToUsers(CancellationToken cancellationToken = default);
        /// <summary>
        /// Overload filtering by edit types; skip and take are nullable and default to null, so
        /// both may be left out.
        /// </summary>
        Task<PagedResponse<CustomerEdit>> Get(ICollection<EditType> editTypes, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
        Task<Response> Delete(ICollection<string> edits, CancellationToken cancellationToken = default);
        /// <summary>
        /// Maps each edit id to a uint, which rules out negative positions.
        /// </summary>
        Task<Response> Reorder(IDictionary<string, uint> edits, CancellationToken cancellationToken = default);

        /// <summary>
        /// A call with only a CustomerEditsRequest binds to this overload rather than the edit-type
        /// one.
        /// </summary>
        Task<PagedResponse<CustomerEdit>> Get(CustomerEditsRequest request, CancellationToken cancellationToken = default);
        Task<Response<string>> CreateInvite(string editID, CancellationToken cancellationToken = default);
        Task<PagedResponse<UserWithEditSummary>> GetUsersWithEditSummary(UsersWithEditSummaryRequest request, CancellationToken cancellationToken = default);
        /// <summary>
        /// Both restore methods take a collection, so several edits are restored in one call.
        /// </summary>
        Task<Response> RestoreEdits(ICollection<string> edits, CancellationToken cancellationToken = default);
        Task<Response> RestoreMyEdits(ICollection<string> ids, CancellationToken cancellationToken = default);

        /// <summary>
        /// Returns a sequence of string ids wrapped in a Response.
        /// </summary>
        Task<Response<IEnumerable<string>>> CopyEdits(CopyEditsInternalRequest request, CancellationToken cancellationToken = default);
        /// <summary>
        /// The folder id comes first, then every edit to place in it.
        /// </summary>
        Task SetFolder(string folderId, IEnumerable<string> editIds, CancellationToken cancellationToken = default);

        Task SetSegments(string editId, IEnumerable<Segment> segments, CancellationToken cancellationToken = default);

        Task SetBookmarks(string editId, IEnumerable<Bookmark> bookmarks, CancellationToken cancellationToken = default);

        Task SetIsNewSentToUser(string editId, bool isNewSentToUser, CancellationToken cancellationToken = default);

        Task<Response> SetSharedWith(SetSharedWithRequest request, CancellationToken cancellationToken = default);

        Task<Response> RemoveSharedWithMe(ICollection<string> edits, CancellationToken cancellationToken = default);

        Task<Response<List<string>>> GetEditsIdsList(EditIdsRequest request, CancellationToken cancellationToken = default);
        Task<PagedResponse<CustomerEdit>> MobileSearch(MobileSearchRequest request, CancellationToken cancellationToken = default);
    
        Task<Response> DeleteEditCopy(DeleteEditCopyRequest deleteCopyRequest, CancellationToken cancellationToken = default);
        Task<List<CustomerEdit>> GetFavoriteEdits(CancellationToken cancellationToken = default);

        Task SetFavoriteEdits(SetFavoriteEditRequest request, CancellationToken cancellationToken = default);

        Task<PagedResponse<CustomerEdit>> GetDeletedEdits(int? skip = null, int? take = null, CancellationToken cancellationToken = default);
    
        Task<PagedResponse<CustomerEdit>> GetSentEdits(GetSentEditsRequest request, CancellationToken cancellationToken = default);
    }
}
