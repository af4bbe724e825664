/*
 * Orders service conditions. ServiceConditions.Add wraps each ServiceCondition in a
 * ServiceConditonKey that holds its Order and FieldEname. ServiceConditonComparer ranks those keys
 * by Order and then by FieldEname.
 */
using System;
using System.Collections;
using System.Runtime.Serialization.Formatters.Binary;

namespace Pelberia.Common {
	#region 条件排序类
	/// <summary>
	/// 条件排序类
	/// </summary>
	[Serializable]
	public class ServiceConditonComparer:IComparer
	{

		/// <summary>
		/// 大小比较
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <returns></returns>
		public int Compare ( object x, object y )
		{
			// The casts are unchecked, so anything other than a ServiceConditonKey throws
			// InvalidCastException.
			ServiceConditonKey key_x=(ServiceConditonKey)x;
			ServiceConditonKey key_y=(ServiceConditonKey)y;
			
			// Order 1 against 2 returns a negative value. Equal orders fall back to FieldEname,
			// and equal order and name return 0.
			int result = key_x.Order.CompareTo(key_y.Order);

			if ( result == 0 )
				return key_x.FieldEname.CompareTo (key_y.FieldEname);
			else
				return result;


		}
	}

	#endregion

	#region 条件排序Key
	/// <summary>
	/// 条件排序key
	/// </summary>
	[Serializable]
	public class ServiceConditonKey:KeyBase
	{

		private int order;

		private string fieldEname;

		/// <summary>
		/// Unlike the output keys, Order and FieldEname have setters. The comparer reads them on
		/// every call, so changing either one changes how the key compares.
		/// </summary>
		public int Order
		{
			get{ return this.order ; }
			set{ this.order = value ; }
		}

		public string FieldEname
		{
			get{ return this.fieldEname ; }
			set{ this.fieldEname = value ; }
		}

		/// <summary>
		/// The order is passed to the base constructor as well as stored in the local field.
		/// </summary>
		public ServiceConditonKey ( int order , string fieldEname ):base ( order )
		{
			this.order = order;
			this.fieldEname = fieldEname;
		}

	}
	#endregion

	#region 服务条件集合类

	/// <summary>
	/// 服务条件集合类
	/// </summary>
	[Serializable]
	public class ServiceConditions: ServiceConditionCollectionBase
	{

		protected override IComparer CreateComparer ( )
		{
			return new ServiceConditonComparer ();
		}

		/// <summary>
		/// 增加一个服务条件
		/// </summary>
		/// <param name="serviceCondition"></param>
		public  void Add ( ServiceCondition serviceCondition )
		{

			KeyBase key = this.CreateKey ( serviceCondition );

			this.Add ( key , serviceCondition );

		}

		
		/// <summary>
		/// 创建一个排序key
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		protected override KeyBase CreateKey ( ServiceCondition obj )
		{
			// Only Order and FieldEname are taken from the condition, and both are copied when the
			// condition is added.
			return new ServiceConditonKey ( obj.Order , obj.FieldEname);
		}
	}

	#endregion
}
