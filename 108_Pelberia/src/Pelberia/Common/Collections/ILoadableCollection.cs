using System;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using ReactiveUI;

namespace Pelberia.Common.Collections
{
	/// <summary>
	/// Data comes from the load delegate given to InitLoad. Load, LoadWhen and CancelLoad drive
	/// that delegate.
	/// </summary>
	public interface ILoadableCollection<T> : IReadOnlyReactiveList<T>
	{
		/// <summary>
		/// canLoad gates each load, transformFunc filters the loaded items, and onComplete
		/// runs on the result.
		/// </summary>
		void InitLoad(Func<CancellationToken, Task<IEnumerable<T>>> loadFunc, Func<bool> canLoad = null, Func<IEnumerable<T>, IEnumerable<T>> transformFunc = null, Action<IEnumerable<T>> onComplete = null, Func<object> selector = null);
		bool IsLoading { get; } 
        Task Load();
		Task Load(CancellationTokenSource token);
		Task Load(CancellationToken token);
		void CancelLoad();
        IObservable<Unit> Loaded { get; }
        /// <summary>
        /// The load errors that are not rethrown (ThrowExceptionsOnLoad false).
        /// </summary>
        IObservable<Exception> ThrownExceptions { get; }
        void LoadWhen<T1>(IObservable<T1> loadNeeded);
		int Count { get; }
		/// <summary>
		/// When false, errors raised during loading are not rethrown to the caller.
		/// </summary>
		bool ThrowExceptionsOnLoad { get; set; }

		T this[int index] { get; }
	}
}
