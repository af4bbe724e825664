/*
 * Orders output-field metadata for list display in the same way as the detail collection, but
 * keyed on ListOrder. OutPutInfoLists.Add builds an OutPutInfoListKey from each OutPutInfo.
 * OutPutInfoListComparer ranks those keys by listOrder and then by FieldEname.
 */
using System;
using System.Collections;

namespace Pelberia.Common {

	#region 列头排序类

	/// <summary>
	/// 列表头排序类
	/// </summary>
	[Serializable]
	public class OutPutInfoListComparer:IComparer
	{

		/// <summary>
		/// 进行大小比较
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <returns></returns>
		public int Compare ( object x, object y )
		{
			// The casts are unchecked, so a key of any other type throws InvalidCastException.
			OutPutInfoListKey ci_x=(OutPutInfoListKey)x;
			OutPutInfoListKey ci_y=(OutPutInfoListKey)y;
			
			// This reads the public field directly, which ListOrder also returns. Ties fall back
			// to FieldEname, so (2,"x") against (2,"y") gives a negative result.
			int result = ci_x.listOrder.CompareTo(ci_y.listOrder);

			if ( result == 0 )
				return ci_x.FieldEname.CompareTo (ci_y.FieldEname);
			else
				return result;


		}
	}
	#endregion

	#region 列表显示key类
	/// <summary>
	/// 列表显示key类
	/// </summary>
	[Serializable]
	internal class OutPutInfoListKey : KeyBase
	{
		public int listOrder;
		public string fieldEname;
		public string fieldCname;
		public string fieldAlias;
		
		public OutPutInfoListKey ( int listOrder, string fieldEname, string fieldCname , string fieldAlias )
			: base ( listOrder )
		{
			// The order goes to the base constructor as well as to this field.
			this.listOrder = listOrder;
			this.fieldEname = fieldEname;
			this.fieldCname = fieldCname ;
			this.fieldAlias = fieldAlias ;
		}

		public string FieldCName
		{
			get
			{
				return this.fieldCname;
			}
		}
		public string FieldEname
		{
			get{return this.fieldEname;}
		}
		public int ListOrder
		{
			get{return this.listOrder ;}
		}
	}

	#endregion

	#region 列表显示类

	[Serializable]
	public  class OutPutInfoLists : OutPutInfoCollectionBase
	{
		protected override IComparer CreateComparer ( )
		{
			return new OutPutInfoListComparer ();
		}

		/// <summary>
		/// 增加一个输出显示对象
		/// </summary>
		/// <param name="outputInfo"></param>
		public  void Add ( OutPutInfo outputInfo )
		{
			KeyBase key = this.CreateKey ( outputInfo );

			this.Add ( key , outputInfo );

		}

		protected override KeyBase CreateKey ( OutPutInfo obj )
		{
			// The key uses ListOrder, not DetailOrder, so a field's list position is independent
			// of its detail position.
			return new OutPutInfoListKey ( obj.ListOrder , obj.FieldEname , obj.FieldCname , obj.FieldAlias);
		}
	}
	#endregion
}
