/*
 * Concrete TableRelaKey_Ex collection. Add derives a TableRelaKey_Ex_ListKey from the item and
 * inserts it in TableRelaKey_Ex_ListComparer order, so two items with the same listOrder, addId
 * and foreignFieldId cannot both be added.
 */
using System;

namespace Pelberia.Common
{
	[Serializable]
	public class TableRelaKey_Ex_Lists : TableRelaKey_ExCollectionBase
	{
		protected override System.Collections.IComparer CreateComparer()
		{
			return new TableRelaKey_Ex_ListComparer();
		}
		public void Add(TableRelaKey_Ex tableRelaKey_Ex)
		{
			KeyBase key = CreateKey(tableRelaKey_Ex);
			this.Add(key, tableRelaKey_Ex);
		}

		protected override  KeyBase CreateKey(TableRelaKey_Ex obj)
		{
			return new TableRelaKey_Ex_ListKey(obj.ListOrder,obj.PkFieldEname,obj.PkFieldId,obj.ForeignFieldId,obj.AddId);
		}
	}
}
