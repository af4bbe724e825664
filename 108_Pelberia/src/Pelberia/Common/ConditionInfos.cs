/*
 * Concrete ConditionInfo collection. Add builds a ConditionInfoKey from the item and inserts it in
 * ConditionInfoComparer order, so a second item with the same OrderId and FieldEname is rejected.
 */
using System;
using System.Collections;

namespace Pelberia.Common
{
	[Serializable]
	public class ConditionInfos : ConditionInfoColletionBase
	{

		protected override IComparer CreateComparer()
		{
			return new ConditionInfoComparer();
		}
		public void Add(ConditionInfo conditionInfo)
		{
			KeyBase key = CreateKey(conditionInfo);
			this.Add(key, conditionInfo);
		}

		protected override  KeyBase CreateKey(ConditionInfo obj)
		{
			return new ConditionInfoKey(obj.OrderId,obj.FieldEname,obj.FieldCName,obj.FieldAlias);
		}
	}
}
