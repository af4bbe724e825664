/*
 * Concrete TableField collection. Add(TableField) builds a TableFieldKey from the field's Order
 * and TableId, so two fields sharing both values cannot both be added.
 */
using System;
namespace Pelberia.Common
{
    [Serializable]
    public class TableFields : TableFieldCollectionBase
    {
		protected override System.Collections.IComparer CreateComparer()
		{
			return new TableFieldComparer();
		}

		public void Add(TableField tableField)
		{
			KeyBase key = CreateKey(tableField);
			this.Add(key, tableField);
		}

		protected override KeyBase CreateKey(TableField obj)
		{
			return new TableFieldKey(obj.Order,obj.TableId);
		}
    }
}
