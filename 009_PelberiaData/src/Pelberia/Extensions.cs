using Pelberia.Data.OfflineSupport;

namespace Pelberia {
	/// <summary>
	/// Shortcuts over IPermanentStoreFactory for callers needing no synchronization.
	/// </summary>
	public static class Extensions {

		/// <summary>
		/// Create a store, without any synchronization support, for the given offline store factory.
		/// </summary>
		public static IPermanentStore<T> Create<T>(this IPermanentStoreFactory @this)
			=> @this.Create<T>(null);

	}

}
