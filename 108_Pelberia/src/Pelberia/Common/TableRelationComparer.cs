/*
 * Orders TableRelationKey objects by Order, then by Table1Ename. Other key fields are ignored, so
 * keys that differ only in them compare as equal.
 */
using System;
using System.Collections;
namespace Pelberia.Common
{
	[Serializable]
	public class TableRelationComparer : IComparer
	{
		#region IComparer 成员

		public int Compare(object x, object y)
		{
			TableRelationKey a = (TableRelationKey) x;
			TableRelationKey b = (TableRelationKey) y;
			int order = a.Order.CompareTo(b.Order);
			if (order==0)
				return a.Table1Ename.CompareTo(b.Table1Ename);
			else
				return order;	}

		#endregion
	}
}
