/*
 * Lets a view model decline leaving its route, asynchronously and cancellably.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Common
{
	public interface ISupportRouteCancellation
	{
		Task<bool> IsNavigateFromAllowed(CancellationToken cancellation = default);
	}
}
