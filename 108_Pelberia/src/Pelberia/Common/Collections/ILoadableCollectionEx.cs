/*
 * Extends a loadable collection with a settable current item, a stream of its changes, and a
 * selection-preservation mode.
 */
using System;
using ReactiveUI;

namespace Pelberia.Common.Collections
{
	public interface ILoadableCollectionEx<T> : ILoadableCollection<T>
	{
		T Selected { get; set; }
		IObservable<T> SelectedChanged { get; }
		bool HasSelection { get; }
        PreserveSelectionType PreserveSelectionType { get; set; }
	}
}
