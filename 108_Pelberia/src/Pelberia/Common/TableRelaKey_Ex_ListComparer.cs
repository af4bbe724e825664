/*
 * Orders TableRelaKey_Ex_ListKey objects by listOrder, then addId, then foreignFieldId. For
 * example, keys with equal listOrder and addId fall back to foreignFieldId, and pkFieldEname and
 * pkFieldId are never compared.
 */
using System;

namespace Pelberia.Common
{

	/// Description : 表关系参数排序
	[Serializable]
	public class TableRelaKey_Ex_ListComparer : System.Collections.IComparer
	{
		public int Compare(Object x, Object y)
		{
			TableRelaKey_Ex_ListKey a = (TableRelaKey_Ex_ListKey)x;
			TableRelaKey_Ex_ListKey b = (TableRelaKey_Ex_ListKey)y;
			int compareResult=a.listOrder.CompareTo(b.listOrder);
			if(compareResult==0)
			{
				if(a.addId.CompareTo(b.addId)!=0)
				{
					return a.addId.CompareTo(b.addId);
				}
				else
				{
					return a.foreignFieldId.CompareTo(b.foreignFieldId);
				}
				
			}
			else
				return compareResult;

		}
	}
}
