/*
 * Abstract base that keeps ServiceCondition items in a SortedList ordered by the comparer the
 * subclass supplies, and enumerates the values in that key order.
 */
using System;
using System.Collections;

namespace Pelberia.Common
{
	[Serializable]   
	public abstract class ServiceConditionCollectionBase
	{
		private SortedList innerList;


		protected abstract KeyBase CreateKey(ServiceCondition obj);
		
		protected abstract IComparer CreateComparer();

		public ServiceConditionCollectionBase()
		{
			innerList = new SortedList(CreateComparer());
		}
	    
		public IEnumerator GetEnumerator()
		{
			return innerList.Values.GetEnumerator();
		}

	    
		public void Add(KeyBase key, ServiceCondition obj)
		{
			// A key equal to a stored one under the comparer makes SortedList.Add throw
			// ArgumentException.
			innerList.Add(key, obj);
		}
	}
}
