/*
 * Orders ConditionInfoKey objects by OrderId and breaks ties with FieldEname. Any other key type
 * fails the cast with InvalidCastException.
 */
using System;

namespace Pelberia.Common
{
	/// Description : 检索条件排序
	[Serializable]
	public class ConditionInfoComparer : System.Collections.IComparer
	{
		public int Compare(Object x, Object y)
		{
			ConditionInfoKey a = (ConditionInfoKey)x;
			ConditionInfoKey b = (ConditionInfoKey)y;
			int compareResult=a.OrderId.CompareTo(b.OrderId);
			if(compareResult==0)
				return a.FieldEname.CompareTo(b.FieldEname);
				
				
			else
				return compareResult;
		}
	}
}
