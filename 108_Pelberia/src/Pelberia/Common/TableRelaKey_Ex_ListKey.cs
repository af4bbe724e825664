/*
 * Sort key copied from a TableRelaKey_Ex: list order, PK field name and id, foreign field id and
 * addId. The fields are public and the properties have setters, but a key held by a SortedList
 * must not change.
 */
using System;

namespace Pelberia.Common
{
	/// Description : 表关系参数排序键
	[Serializable]
	internal class TableRelaKey_Ex_ListKey : KeyBase
	{
		public int listOrder;
		public string pkFieldEname; 
		public string pkFieldId;
		public string foreignFieldId;
		public string addId;

		public int ListOrder
		{
			get{return listOrder;}
			set {listOrder = value;}
		}
	

		public string PkFieldEname
		{
			get{return pkFieldEname;}
			set{pkFieldEname = value;}

		}

		/// <summary>
		/// listOrder is also passed to KeyBase; the class keeps its own copy for the comparer.
		/// </summary>
		public TableRelaKey_Ex_ListKey(int listOrder,string pkFieldEname,string pkFieldId,string foreignFieldId,string addId) : base(listOrder)


		{
			this.listOrder = listOrder;
			this.pkFieldEname = pkFieldEname;
			this.pkFieldId = pkFieldId;
			this.foreignFieldId = foreignFieldId;
			this.addId = addId;
		}
	}
}
