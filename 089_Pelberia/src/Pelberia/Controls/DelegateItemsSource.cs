/*
 * Exposes a ListProxy through a delegate that is called again on each member access, so
 * ItemsProxy, Filter, AllItems and enumeration use whatever proxy the delegate returns at that
 * moment.
 */
using System;
using System.Collections;

namespace Pelberia.Controls
{
	public sealed class DelegateItemsSource : IFilterableSource
	{
		private readonly Func<ListProxy> _itemsGetter;


		public DelegateItemsSource(Func<ListProxy> itemsGetter)
		{
			_itemsGetter = itemsGetter;
		}


		public ListProxy ItemsProxy => _itemsGetter();


		public ItemFilter Filter => ItemsProxy.Filter;


		public IEnumerable AllItems
		{
			get
			{
				return ItemsProxy.OriginalItems;
			}
		}


		public IEnumerator GetEnumerator()
		{
			return ItemsProxy.GetEnumerator();
		}
	}
}
