/*
 * Concrete TablePK collection. Add builds a TablePKKey from the item and inserts it in
 * TablePKComparer order, so a repeated OrderId and FieldEname pair throws.
 */
using System;

namespace Pelberia.Common
{
	[Serializable]
	public class TablePKs : TablePKCollectionBase
	{

		protected override System.Collections.IComparer CreateComparer()
		{
			return new TablePKComparer();
		}
		public void Add(TablePK obj)
		{
			KeyBase key = CreateKey(obj);
			this.Add(key, obj);
		}

		protected override  KeyBase CreateKey(TablePK obj)
		{
			return new TablePKKey(obj.PkId,obj.FieldEname,obj.OrderId);
		}
	}
}
