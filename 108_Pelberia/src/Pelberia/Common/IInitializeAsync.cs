/*
 * Declares cancellable asynchronous initialization plus a flag reporting its state.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Common
{
	public interface IInitializeAsync
	{
		Task InitializeAsync(CancellationToken cancellation = default);
		bool IsInitialized { get; }
	}
}
