/*
 * Orders TableFieldKey objects by Order, then by TableId. For example, key (2,"B") sorts after
 * (1,"Z") because its order is higher, and after (2,"A") because the orders tie and "B" follows
 * "A".
 */
using System;
using System.Collections;
namespace Pelberia.Common
{
	[Serializable]
	public class TableFieldComparer : IComparer
	{
		#region IComparer 成员

		public int Compare(object x, object y)
		{
			TableFieldKey a = (TableFieldKey) x;
			TableFieldKey b = (TableFieldKey) y;
			int order = a.Order.CompareTo(b.Order);
			if (order==0)
				return a.TableId.CompareTo(b.TableId);
			else
				return order;
		}

		#endregion
	}
}
