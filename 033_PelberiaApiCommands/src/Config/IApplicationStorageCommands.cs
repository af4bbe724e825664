/*
 * Extends the read-write app storage commands with paged reads of a user's or a team's data in a
 * directory, and a single metadata record.
 */
using System.Threading;
using System.Threading.Tasks;

using LanvaLix;
using LanvaLix.Config;

namespace Pelberia.Api.Commands.Config
{
	using ApplicationId = LanvaLix.Config.ApplicationId;
	/// <summary>
	/// The ApplicationId alias binds the name to the Config type rather than the Baseball one.
	/// </summary>
	public interface IApplicationStorageCommands : IReadWriteCommands<AppStorage>
	{
		Task<PagedResponse<AppStorage>> GetUserData(ApplicationId appid, string userid, string directoryname, int? skip = default, int? take = default,
			CancellationToken cancellationToken = default);

		Task<PagedResponse<AppStorage>> GetTeamData(ApplicationId appid, string teamid, string directoryname, int? skip = default, int? take = default,
			CancellationToken cancellationToken = default);

		/// <summary>
		/// Returns one record, not a page, and takes no user or team id.
		/// </summary>
		Task<Response<AppStorage>> GetMetaData(ApplicationId appid, string directoryname, CancellationToken cancellationToken = default);
	}
}
