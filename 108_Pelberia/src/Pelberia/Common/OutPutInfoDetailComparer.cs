/*
 * Orders OutPutInfoDetailKey objects by DetailOrder and breaks ties with FieldEname, for use as a
 * SortedList comparer. Keys of any other type fail the cast.
 */
using System;

namespace Pelberia.Common
{
	/// Description : 输出属性排序
	[Serializable]
	public class OutPutInfoDetailComparer : System.Collections.IComparer
	{
		public int Compare(Object x, Object y)
		{
			OutPutInfoDetailKey a = (OutPutInfoDetailKey)x;
			OutPutInfoDetailKey b = (OutPutInfoDetailKey)y;
			int compareResult=a.DetailOrder.CompareTo(b.DetailOrder);
			if(compareResult==0)
				return a.FieldEname.CompareTo(b.FieldEname);
				
				
			else
				return compareResult;
		}
	}
}
