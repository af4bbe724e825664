/*
 * Sort key for a TablePK, copied from its PkId, FieldEname and OrderId. The setters let callers
 * change the values, but a key already in a SortedList must not change, because the list does not
 * re-sort.
 */
using System;

namespace Pelberia.Common
{
	/// Description : 表关键字排序定义
	[Serializable]
	internal class TablePKKey : KeyBase
	{
		private string pkId;
		private string fieldEname; 
		private int orderId; 


		/// <summary>
		/// orderId is passed to KeyBase as well as kept in this class's own field.
		/// </summary>
		public TablePKKey(string pkId,string fieldEname, int orderId) : base(orderId)
		{
			this.pkId = pkId;
			this.fieldEname = fieldEname;
			this.orderId = orderId;
		}
		public string PkId
		{
			get{return pkId;}
			set {pkId = value;}
		}
		public string FieldEname
		{
			get{return fieldEname;}
			set {fieldEname = value;}
		}
		public int OrderId
		{
			get{return orderId;}
			set {orderId = value;}
		}
	}
}
