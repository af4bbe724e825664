/*
 * Orders output-field metadata for detail display. OutPutInfoDetails.Add wraps each OutPutInfo in
 * an OutPutInfoDetailKey built from its detail order and field names. OutPutInfoDetailComparer
 * ranks those keys by DetailOrder, then by FieldEname. The two overrides in the collection pair
 * this comparer with this key factory, so they must agree on the key type.
 */
using System;
using System.Collections;

namespace Pelberia.Common {

	#region 列头排序类

	/// <summary>
	/// 列表头排序类
	/// </summary>
	public class OutPutInfoDetailComparer:IComparer
	{

		/// <summary>
		/// 进行大小比较
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <returns></returns>
		public int Compare ( object x, object y )
		{
			// Both arguments are cast unchecked, so any object that is not an OutPutInfoDetailKey
			// throws InvalidCastException.
			OutPutInfoDetailKey ci_x=(OutPutInfoDetailKey)x;
			OutPutInfoDetailKey ci_y=(OutPutInfoDetailKey)y;
			
			int result = ci_x.DetailOrder.CompareTo(ci_y.DetailOrder);

			// Ties on DetailOrder fall back to the English field name. For example, (1,"b")
			// against (1,"a") returns a positive value, so "a" sorts first. Equal order and name
			// return 0.
			if ( result == 0 )
				return ci_x.FieldEname.CompareTo (ci_y.FieldEname);
			else
				return result;


		}
	}
	#endregion

	#region 明细显示key
	/// <summary>
	/// 明细显示key
	/// </summary>
	[Serializable]
	internal class OutPutInfoDetailKey : KeyBase
	{
		public int detailOrder;
		public string fieldEname;
		public string fieldCname;
		public string fieldAlias;
		
		public OutPutInfoDetailKey ( int detailOrder, string fieldEname, string fieldCname , string fieldAlias )
			: base ( detailOrder )
		{
			// The order is passed to the base constructor and also kept here, where DetailOrder
			// reads it.
			this.detailOrder = detailOrder;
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
		public int DetailOrder
		{
			get{return this.detailOrder ;}
		}
	}

	#endregion


	/// <summary>
	/// 明细显示集合
	/// </summary>
	[Serializable]
		public  class OutPutInfoDetails : OutPutInfoCollectionBase
	{		
		protected override IComparer CreateComparer ( )
		{
			return new OutPutInfoDetailComparer ();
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
			// Values are copied when the item is added, so a later change to the OutPutInfo's
			// DetailOrder does not change its key.
			return new OutPutInfoDetailKey ( obj.DetailOrder , obj.FieldEname , obj.FieldCname , obj.FieldAlias);
		}
	}
}
