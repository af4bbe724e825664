/*
 * Adds to the read-write workout label commands one paged lookup whose only inputs are skip, take
 * and cancellation.
 */
using LanvaLix;
using LanvaLix.Baseball.Practice;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Api.Commands.Baseball
{
	public interface ITrainingWorkoutLabelCommands : IReadWriteCommands<TrainingWorkoutLabel>
	{
		Task<PagedResponse<TrainingWorkoutLabel>> GetByCurrentUserTeam(int? skip = null, int? take = null, CancellationToken cancellationToken = default);
	}
}
