/*
 * Declares the change-notification contract of the obsolete reactive list: add, remove and move
 * streams in before and after forms, collection-level changing and changed events, count and
 * emptiness streams, a reset signal, and a way to suppress notifications.
 */
using System;
using System.Collections.Generic;

namespace ReactiveUI
{ 
	/// <summary>
	/// Describes a move: the items moved and their From and To positions.
	/// </summary>
	public interface IMoveInfo<out T>
	{
		IEnumerable<T> MovedItems { get; }
		int From { get; }
		int To { get; }
	}

	[Obsolete("ReactiveList is no longer supported. We suggest replacing it with DynamicData https://github.com/rolandpheasant/dynamicdata")]
	public interface IReactiveNotifyCollectionChanged<out T>
	{
		IObservable<T> ItemsAdded { get; }
		IObservable<T> BeforeItemsAdded { get; }
		IObservable<T> ItemsRemoved { get; }
		IObservable<T> BeforeItemsRemoved { get; }
		IObservable<IMoveInfo<T>> BeforeItemsMoved { get; }
		IObservable<IMoveInfo<T>> ItemsMoved { get; }
		IObservable<System.Collections.Specialized.NotifyCollectionChangedEventArgs> Changing { get; }
		IObservable<System.Collections.Specialized.NotifyCollectionChangedEventArgs> Changed { get; }
		IObservable<int> CountChanging { get; }
		IObservable<int> CountChanged { get; }
		IObservable<bool> IsEmptyChanged { get; }

		IObservable<System.Reactive.Unit> ShouldReset { get; }

		IDisposable SuppressChangeNotifications();
	}
}
