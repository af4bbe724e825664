/*
 * Abstract base that keeps Storage items in a SortedList ordered by the subclass's comparer.
 * Enumeration yields the values in key order, and a duplicate key makes Add throw.
 */
using System;
using System.Collections;

namespace Pelberia.Common
{
	[Serializable]   
	public abstract class StorageCollectionBase
	{
		private SortedList innerList;


		protected abstract KeyBase CreateKey(Storage obj);
		
		protected abstract IComparer CreateComparer();

		public StorageCollectionBase()
		{
			innerList = new SortedList(CreateComparer());
		}
	    
		public IEnumerator GetEnumerator()
		{
			return innerList.Values.GetEnumerator();
		}
	    
		public void Add(KeyBase key, Storage obj)
		{
			innerList.Add(key, obj);
		}
	}
}
