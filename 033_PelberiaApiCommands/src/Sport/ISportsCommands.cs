/*
 * Adds a Get overload with includeMetadata, which is false by default, to the read-write Sport
 * commands. The Sport type shares its name with this namespace, so it is fully qualified.
 */
using LanvaLix;
using LanvaLix.Sport;
using System.Threading.Tasks;
using System.Threading;
namespace Pelberia.Api.Commands.Sport
{
	/// <summary>
	/// Sports commands
	/// </summary>
	/// <seealso cref="Synergy.Api.Commands.IReadWriteCommands&lt;Sport&gt;" />
	public interface ISportsCommands : IReadWriteCommands<LanvaLix.Sport.Sport>
	{
		Task<Response<LanvaLix.Sport.Sport>> Get(string id, bool includeMetadata = false, CancellationToken cancellationToken = default);
	}
}
