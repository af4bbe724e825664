/*
 * Sort key copied from a ConditionInfo's OrderId, FieldEname, FieldCName and FieldAlias.
 * ConditionInfoComparer uses only OrderId and FieldEname, so the other two values never affect
 * order.
 */
using System;

namespace Pelberia.Common
{
	/// Description : 检索条件排序KEY
	[Serializable]
	internal class ConditionInfoKey : KeyBase
	{
		public int orderId;
		public string fieldEname; 
		public string fieldCname; 
		public string fieldAlias; 


		/// <summary>
		/// orderId goes both to KeyBase and to this class's own field.
		/// </summary>
		public ConditionInfoKey(int orderId,string fieldEname, string fieldCname,string fieldAlias) : base(orderId)
		{
			this.orderId = orderId;
			this.fieldEname = fieldEname;
			this.fieldCname = fieldCname;
			this.fieldAlias = fieldAlias;
		}
		public string FieldCName
		{
			get{return fieldCname;}
		}
		public string FieldEname
		{
			get{return fieldEname;}
		}
		public int OrderId
		{
			get{return orderId;}
		}

	}
}
