/*
 * Abstract TableRelation collection backed by a SortedList ordered by the subclass's comparer.
 * Enumeration returns relations in key order, and Add rejects a key that compares equal to one
 * already stored.
 */
using System;
using System.Collections;
namespace Pelberia.Common
{
    [Serializable]
    public abstract class TableRelationCollectionBase 
    {
		private SortedList innerList;
		protected abstract KeyBase CreateKey(TableRelation obj);
		protected abstract IComparer CreateComparer();

		public TableRelationCollectionBase()
		{
			innerList = new SortedList(CreateComparer());
		}

		public IEnumerator GetEnumerator()
		{
			return innerList.Values.GetEnumerator();
		}

		public void Add(KeyBase key, TableRelation obj)
		{
			innerList.Add(key, obj);
		}
    }
}
