using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using LanvaLix;
using LanvaLix.Baseball.Request;
using LanvaLix.Baseball;

namespace Pelberia.Api.Commands.Baseball
{
	/// <summary>
	/// Read-write commands for shared practice sessions, following the same list, copy and bulk
	/// copy pattern as shared games.
	/// </summary>
	public interface ISharedPracticeSessionCommands : IReadWriteCommands<SharedPracticeSession>
	{
		/// <summary>
		/// Get shared practice sessions calling API '/api/baseball/practices/bysport/{sportId}?sourceType=My&practiceSessionIds={practiceSessionIds}'.
		/// </summary>
		Task<PagedResponse<SharedPracticeSession>> GetSharedPracticesByMyTeam(string sportId, IEnumerable<string> practiceSessionIds = null,
			int? skip = null, int? take = null, CancellationToken cancellationToken = default);

		/// <summary>
		/// Get shared practice sessions  to current user. Use API '/api/baseball/practices/shared'.
		/// </summary>
		Task<PagedResponse<SharedPracticeSession>> GetSharedPracticesToMe(GetSharedPracticesToMeRequest request);

		/// <summary>
		/// Copy shared practice session to my account. Use API '/api/baseball/practices/shared/{id}/copy'.
		/// </summary>
		/// <returns>New practice session id in my account.</returns>
		Task<string> CopySharedPracticeSession(string sharedPracticeSessionId, CancellationToken cancellationToken = default);

		/// <summary>
		/// Copy specified shared practice session to my account. Use API '/api/baseball/practices/shared/copy'.
		/// </summary>
		/// <returns>Id of job for copying shared practice sessions to my account.</returns>
		Task<string> BulkCopySharedPracticeSessions(IEnumerable<string> sharedPracticeSessionIds, CancellationToken cancellationToken = default);
		
		/// <summary>
		/// Gets abstract request for bulk copying shared practice sessions by its request id.
		/// Useful to get shared practice sessions ids which was successfully copied to user account through GetSharedPracticesToMe(request) method.
		/// </summary>
		/// <returns>Copy shared practice sessions request.</returns>
		Task<CopySharedPracticeSessionsRequestEntity> GetCopySharedPracticeSessionsRequest(string requestId, CancellationToken cancellationToken = default);
	}
}
