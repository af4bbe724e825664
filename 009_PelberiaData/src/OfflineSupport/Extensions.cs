using Pelberia.Data.Local.Storage;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pelberia.Data.OfflineSupport {
	/// <summary>
	/// The async wrappers run the synchronous store calls on the thread pool.
	/// </summary>
	public static class Extensions {

		public static Task RegisterAddAsync<T>(this IChangesStore<T> store, T entity)
			=> RegisterAddAsync(store, new[] { entity });

		public static Task RegisterAddAsync<T>(this IChangesStore<T> store, IEnumerable<T> entities)
			=> Task.Run(() => store.RegisterAdd(entities));

		public static Task RegisterUpdateAsync<T>(this IChangesStore<T> store, T entity)
			=> RegisterUpdateAsync(store, new[] { entity });

		public static Task RegisterUpdateAsync<T>(this IChangesStore<T> store, IEnumerable<T> entities)
			=> Task.Run(() => store.RegisterUpdate(entities));

		public static Task RegisterDeleteAsync<T>(this IChangesStore<T> store, string entityId)
			=> RegisterDeleteAsync(store, new[] { entityId });

		public static Task RegisterDeleteAsync<T>(this IChangesStore<T> store, IEnumerable<string> entityIds)
			=> Task.Run(() => store.RegisterDelete(entityIds));

		/// <summary>
		/// Create a store, without any synchronization support, for the given offline store factory.
		/// </summary>
		public static ILocalDatabase Create<T, K>(this ILocalDatabaseFactory @this)
			=> @this.Create<T, K>(null);

		public static Task RefreshAsync<T>(this IPermanentStore<T> store, T item) {
			// A null item completes at once without touching the store; the list overload has no
			// such check.
			if (item == null) {
				return Task.CompletedTask;
			}

			return Task.Run(() => store.Refresh(item));
		}

		public static Task RefreshAsync<T>(this IPermanentStore<T> store, IEnumerable<T> items) {
			return Task.Run(() => store.Refresh(items));
		}

		/// <summary>
		/// When condition is false, the store and items are left untouched.
		/// </summary>
		public static Task RefreshAsyncIf<T>(this IPermanentStore<T> store, bool condition, IEnumerable<T> items)
			=> condition ? RefreshAsync(store, items) : Task.CompletedTask;

	}

}
