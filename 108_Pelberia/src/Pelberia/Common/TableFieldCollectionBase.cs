/*
 * Abstract TableField collection backed by a SortedList whose order comes from the subclass's
 * CreateComparer. GetEnumerator yields the fields in key order, and Add throws when the comparer
 * finds an equal key already present.
 */
using System;
using System.Collections;
namespace Pelberia.Common
{
    [Serializable]
    public abstract class TableFieldCollectionBase 
    {
		private SortedList innerList;
		protected abstract KeyBase CreateKey(TableField obj);
		protected abstract IComparer CreateComparer();

		public TableFieldCollectionBase()
		{
			innerList = new SortedList(CreateComparer());
		}

		public IEnumerator GetEnumerator()
		{
			return innerList.Values.GetEnumerator();
		}

		public void Add(KeyBase key, TableField obj)
		{
			innerList.Add(key, obj);
		}
    }
}
