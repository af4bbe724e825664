/*
 * Orders TablePKKey objects by OrderId, then by FieldEname when the orders are equal; PkId takes
 * no part in the comparison.
 */
using System;

namespace Pelberia.Common
{
	/// Description : 表关键字排序
	[Serializable]
	public class TablePKComparer : System.Collections.IComparer
	{
		public int Compare(Object x, Object y)
		{
			TablePKKey a = (TablePKKey)x;
			TablePKKey b = (TablePKKey)y;
			int compareResult=a.OrderId.CompareTo(b.OrderId);
			if(compareResult==0)
			{
				return a.FieldEname.CompareTo(b.FieldEname);
				
			}
			else
				return compareResult;
		}
	}
}
