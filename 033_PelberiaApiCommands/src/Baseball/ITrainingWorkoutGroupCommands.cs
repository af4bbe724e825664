/*
 * Adds to the read-write workout group commands two paged lookups, one by a single practice
 * session id and one by several, plus a restore call.
 */
using LanvaLix;
using LanvaLix.Baseball.Practice;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Api.Commands.Baseball
{
	public interface ITrainingWorkoutGroupCommands : IReadWriteCommands<TrainingWorkoutGroup>
	{
		Task<PagedResponse<TrainingWorkoutGroup>> GetByPracticeSession(string practiceSessionId, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
		/// <summary>
		/// Takes a sequence of session ids so that one request covers many sessions.
		/// </summary>
		Task<PagedResponse<TrainingWorkoutGroup>> GetByPracticeSessions(IEnumerable<string> practiceSessionIds, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
		/// <summary>
		/// Restore takes a batch of ids and returns no value.
		/// </summary>
		Task Restore(IEnumerable<string> ids, CancellationToken cancellationToken = default);
	}
}
