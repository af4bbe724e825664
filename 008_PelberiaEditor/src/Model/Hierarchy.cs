/*
 * Holds child hierarchy items in insertion order. Add returns the item it was given, so a caller
 * can keep adding children to that item.
 */
using System.Collections.Generic;

namespace Pelberia.Editor.Model
{
	public class Hierarchy : IHierarchy
	{
		public IHierarchy Add(IHierarchy item)
		{
			_items.Add(item);
			return item;
		}

		public IEnumerator<IHierarchy> GetEnumerator()
		{
			return _items.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		private List<IHierarchy> _items = new List<IHierarchy>();
	}
}
