/*
 * Abstract TablePK collection backed by a SortedList ordered by the subclass's comparer.
 * Enumeration yields the values in key order, and Add throws on a key the comparer finds equal to
 * an existing one.
 */
using System;
using System.Collections;
namespace Pelberia.Common
{
    [Serializable]
    public abstract class TablePKCollectionBase
    {
		private SortedList innerList;
		protected abstract KeyBase CreateKey(TablePK obj);
		protected abstract IComparer CreateComparer();

		public TablePKCollectionBase()
		{
			innerList = new SortedList(CreateComparer());
		}

		public IEnumerator GetEnumerator()
		{
			return innerList.Values.GetEnumerator();
		}

		public void Add(KeyBase key, TablePK obj)
		{
			innerList.Add(key, obj);
		}
    }
}
