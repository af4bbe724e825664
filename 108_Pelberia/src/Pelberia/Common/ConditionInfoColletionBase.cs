/*
 * Abstract base that keeps ConditionInfo items in a SortedList ordered by the comparer the
 * subclass supplies, and enumerates the items in that key order.
 */
using System;
using System.Collections;

namespace Pelberia.Common
{
	[Serializable]   
	public abstract class ConditionInfoColletionBase
	{

		private SortedList innerList;

		protected abstract KeyBase CreateKey(ConditionInfo obj);
		
		protected abstract IComparer CreateComparer();

		public ConditionInfoColletionBase()
		{
			// CreateComparer is a virtual call made from this constructor, so the override runs
			// before the subclass constructor body and must not depend on subclass fields.
			innerList = new SortedList(CreateComparer());
		}
	    
		public IEnumerator GetEnumerator()
		{
			return innerList.Values.GetEnumerator();
		}

		public int Count
		{

			get
			{
				return innerList.Count;
			}
			
		}	    
		public void Add(KeyBase key, ConditionInfo obj)
		{
			// SortedList.Add throws ArgumentException when the comparer reports a key equal to one
			// already stored.
			innerList.Add(key, obj);
		}
	    
	}
}
