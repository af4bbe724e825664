/*
 * Declares a single asynchronous call that builds a shared video from an array of asset ids and an
 * optional expiration in hours.
 */
using System.Threading;
using System.Threading.Tasks;

using LanvaLix;
using LanvaLix.Baseball.Request;
using LanvaLix.Baseball;

namespace Pelberia.Api.Commands.Baseball
{
	public interface ISharedVideoCommands
	{
		Task<SharedVideoCreateResponse> Create(string[] assetIds, int? expirationHours, CancellationToken cancellationToken = default);
	}
}
