/*
 * Concrete TableRelation collection. Add(TableRelation) builds a TableRelationKey from the
 * relation's values and stores it in TableRelationComparer order, so a second relation with the
 * same Order and Table1EName makes Add throw.
 */
using System;
namespace Pelberia.Common
{
    [Serializable]
    public class TableRelations : TableRelationCollectionBase
    {
		protected override System.Collections.IComparer CreateComparer()
		{
			return new TableRelationComparer();
		}

		public void Add(TableRelation tableRelation)
		{
			KeyBase key = CreateKey(tableRelation);
			this.Add(key, tableRelation);
		}

		protected override KeyBase CreateKey(TableRelation obj)
		{
			return new TableRelationKey(obj.Order,obj.Table1EName,obj.Table2Ename,
				obj.Table1RelationFiled,obj.Table2RelationFiled,obj.ConditionRelation);
		}
		
    }
}
