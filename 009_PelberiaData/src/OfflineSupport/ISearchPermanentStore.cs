/*
 * Non-generic view that lets callers rebuild any store's index without knowing its item type.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Data.OfflineSupport {
	public interface ISearchPermanentStore {

		IFullTextSearch FullTextSearch { get; }

		Task RebuildIndex(CancellationToken cancellation = default);

	}

}
