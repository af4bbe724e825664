/*
 * Adds helpers to ListProxy: collecting a column's distinct non-blank string values from the
 * unfiltered items, wrapping CollectionChanged as an Rx observable, and sorted insertion that uses
 * the typed proxy itself as the comparer.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using Pelberia.Client;

namespace Pelberia.Controls
{
	public static class ListProxyExtensions
	{
		public static IEnumerable<string> GetColumnDistinctValues(this ListProxy listProxy, string memberPath)
		{
			var distinctValues = new HashSet<string>();

			// A null or empty path yields an empty set without reading any item.
			if (string.IsNullOrEmpty(memberPath))
			{
				return distinctValues;
			}

			foreach (object item in listProxy.OriginalItems)
			{
				string value = item.GetPropertyValue<string>(memberPath, null);

				// Blank or whitespace values are skipped, and the HashSet drops duplicates using
				// its default case-sensitive string comparison.
				if (!string.IsNullOrWhiteSpace(value) && !distinctValues.Contains(value))
				{
					distinctValues.Add(value);
				}
			}

			return distinctValues;
		}

		public static IObservable<System.Reactive.EventPattern<System.Collections.Specialized.NotifyCollectionChangedEventArgs>> Changed(
			this ListProxy listProxy)
		{
			// Each subscription attaches its own handler, and disposing that subscription detaches
			// it.
			return Observable.FromEventPattern<System.Collections.Specialized.NotifyCollectionChangedEventHandler, System.Collections.Specialized.NotifyCollectionChangedEventArgs>(
				h => listProxy.CollectionChanged += h,
				h => listProxy.CollectionChanged -= h);
		}
		public static int InsertIntoSorted<T>(this ListProxy<T> list, T newItem) where T: class
		{
			return list.InsertIntoSortedList(newItem, list);
		}
		
		public static int[] InsertIntoSorted<T>(this ListProxy<T> list, IEnumerable<T> newItems) where T: class
		{
			return list.InsertIntoSortedList(newItems, list);
		}

		public static int[] InsertIntoSorted<T>(this ListProxy<T> list, params T[] newItems) where T: class
		{
			return list.InsertIntoSortedList(newItems, list);
		}
	}
}
