/*
 * Abstract collection of OutPutInfo objects kept in a SortedList ordered by the subclass's
 * comparer; enumeration yields the values in key order.
 */
using System;
using System.Collections;
namespace Pelberia.Common
{
	[Serializable]
	public abstract class OutPutInfoCollectionBase
	{
        /// <summary>
        /// 内部列表
        /// </summary>
		private SortedList innerList;

		protected abstract KeyBase CreateKey(OutPutInfo obj);
		protected abstract IComparer CreateComparer();
		public OutPutInfoCollectionBase()
		{
			// CreateComparer runs from this base constructor, before any subclass constructor
			// body, so an override must not depend on subclass fields.
			innerList = new SortedList(CreateComparer());
		}

		public IEnumerator GetEnumerator()
		{
			return innerList.Values.GetEnumerator();
		}

		public void Add(KeyBase key, OutPutInfo obj)
		{
			innerList.Add(key, obj);
		}

	}
}
