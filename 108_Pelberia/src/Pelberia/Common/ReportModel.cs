/*
 * Holds the metadata for one displayed field: its table, names, type, display and edit flags, list
 * and detail order, derived-table link and sort settings, together with its display and input
 * values. Also defines NoSortHashtable, a Hashtable that remembers the order in which keys were
 * added. OutPutInfo's properties are plain get/set pairs over private fields. TranslateHt carries
 * the field's translation pairs in a NoSortHashtable, so their add order can be read back through
 * Keys.
 */
using System.Collections;

namespace Pelberia.Common
{
	/// <summary>
	///  输出显示对象
	/// </summary>
	public class OutPutInfo
	{
		#region "private property"
		/// <summary>
		/// 服务ID
		/// </summary>
		private string serviceId;

		/// <summary>
		/// 数据表ID
		/// </summary>
		private string tableId;

		/// <summary>
		/// 数据表名称
		/// </summary>
		private string tableEname;

		/// <summary>
		/// 字段ID
		/// </summary>
		private string fieldId;

		/// <summary>
		/// 字段名称
		/// </summary>
		private string fieldEname;

		/// <summary>
		/// 字段中文名称
		/// </summary>
		private string fieldCname;

		/// <summary>
		/// 字段数据类型
		/// </summary>
		private string fieldType;

		/// <summary>
		/// 列表显示
		/// </summary>
		private int listView;

		/// <summary>
		/// 详细显示
		/// </summary>
		private int detailView;

		/// <summary>
		/// 可编辑性
		/// </summary>
		private int editability;

		/// <summary>
		/// 解释类型
		/// </summary>
		private string translate;

		/// <summary>
		/// 列表显示排序
		/// </summary>
		private int listOrder;

		/// <summary>
		/// 字段别名
		/// </summary>
		private string fieldAlias;

		/// <summary>
		/// 详细显示排序
		/// </summary>
		private int detailOrder;

		/// <summary>
		///  当 显示方式 为关联基础表中的 “解释对象表” 的时候，存储该字段的表ID
		/// </summary>
		private string deriveTableId;

		/// <summary>
		/// 当 显示方式 为关联基础表中的 “解释对象表” 的时候，存储该字段的字段ID
		/// </summary>
		private string deriveFieldId;

		/// <summary>
		/// 当 显示方式 为关联基础表中的 “解释对象表” 的时候，存储的是该表的名字
		/// </summary>
		private string deriveTableEname;

		/// <summary>
		/// 最大长度
		/// </summary>
		private int max_Length;

		/// <summary>
		/// 是否是match_ID
		/// </summary>
		private int isMatch;

		/// <summary>
		/// 是否含有主键
		/// </summary>
		private int hasPk;

		/// <summary>
		/// 是否有解释
		/// </summary>
		private int istranslate;

		#endregion

		#region "PulicProperty'

		public string TableId
		{
			get{ return this.tableId;}
			set{tableId=value;}
		}

		/// <summary>
		/// The backing field starts as an empty NoSortHashtable, so this is non-null until a caller
		/// assigns null.
		/// </summary>
		public NoSortHashtable TranslateHt
		{
			get{ return this.translateHt;}
			set{translateHt=value;}
		}

		public string DeriveTableId
		{
			get{ return this.deriveTableId;}
			set{deriveTableId=value;}
		}
		public string DeriveTableEname
		{
			get{ return this.deriveTableEname;}
			set{deriveTableEname=value;}
		}

		public string DeriveFieldId
		{
			get{ return this.deriveFieldId;}
			set{deriveFieldId=value;}
		}
		public string ServiceId
		{
			get{ return this.serviceId;}
			set{serviceId=value;}
		}
		public string TableEname
		{
			get{ return this.tableEname;}
			set{tableEname=value;}
		}

		public string FieldId
		{
			get{ return this.fieldId;}
			set{fieldId=value;}
		}

		public string FieldEname
		{
			get{ return this.fieldEname;}
			set{fieldEname=value;}
		}

		public string FieldCname
		{
			get{ return this.fieldCname;}
			set{fieldCname=value;}
		}

		public string FieldType
		{
			get{ return this.fieldType;}
			set{fieldType=value;}
		}

		public int ListView
		{
			get{ return this.listView;}
			set{listView=value;}
		}

		public int DetailView
		{
			get{ return this.detailView;}
			set{detailView=value;}
		}

		public int Editability
		{
			get{ return this.editability;}
			set{editability=value;}
		}

		public string Translate
		{
			get{ return this.translate;}
			set{translate=value;}
		}

		/// <summary>
		/// ListOrder and DetailOrder become the sort keys in the list and detail collections. Both
		/// default to 0, so unset fields tie and are then ranked by FieldEname.
		/// </summary>
		public int ListOrder
		{
			get{ return this.listOrder;}
			set{listOrder=value;}
		}

		public string FieldAlias
		{
			get{ return this.fieldAlias;}
			set{fieldAlias=value;}
		}
		public int DetailOrder
		{
			get{ return this.detailOrder;}
			set{detailOrder=value;}
		}

		public int Max_Length
		{
			get{ return this.max_Length;}
			set{max_Length=value;}
		}

		public int IsMatch
		{
			get{ return this.isMatch;}
			set{isMatch=value;}
		}

		public int HasPk
		{
			get{ return this.hasPk;}
			set{hasPk=value;}
		}

		public int Istranslate
		{
			get{ return this.istranslate;}
			set{istranslate=value;}
		}

		/// <summary>
		/// 解释类型所包含的全部key、value对
		/// </summary>
		private NoSortHashtable translateHt = new NoSortHashtable();

		/// <summary>
		/// These four strings start as string.Empty, while the other string fields stay null until
		/// set.
		/// </summary>
		private string dispValue = string.Empty;

		private string intputValue = string.Empty;

		private string fieldUnit = string.Empty;

		private string fieldDesc = string.Empty;

		public string DispValue
		{
			get{ return this.dispValue;}
			set{dispValue=value;}
		}

		public string InputValue
		{
			get{ return this.intputValue;}
			set{intputValue=value;}
		}

		public string FieldUnit
		{
			get{ return this.fieldUnit;}
			set{fieldUnit=value;}
		}

		public string FieldDesc
		{
			get{ return this.fieldDesc;}
			set{fieldDesc=value;}
		}

		/// <summary>
		/// 是否排序字段
		/// </summary>
		private int isOrderField;

		public int IsOrderField
		{
			get{ return this.isOrderField;}
			set{isOrderField=value;}
		}

		/// <summary>
		/// 排序字段号
		/// </summary>
		private int orderFieldOrder;

		public int OrderFieldOrder
		{
			get{ return this.orderFieldOrder;}
			set{orderFieldOrder=value;}
		}
		
		/// <summary>
		/// 排序字段的排序方式（asc升序，desc降序）
		/// </summary>
		private string orderFieldMode;

		public string OrderFieldMode
		{
			get{ return this.orderFieldMode;}
			set{orderFieldMode=value;}
		}
		#endregion

	}

	/// <summary>
	/// Keeps a parallel ArrayList of keys in the order they were added. For example, Add("b",1)
	/// then Add("a",2) makes Keys yield "b","a", and a following Remove("b") leaves "a".
	/// </summary>
	public class NoSortHashtable:Hashtable
	{
		private ArrayList keys = new ArrayList();

		public NoSortHashtable()
		{

		}

		public override void Add(object key, object value)
		{
			// base.Add runs first, so a duplicate or null key throws before the list changes. This
			// keeps the list free of repeats and in step with the table.
			base.Add(key,value);
			keys.Add(key);
		}

		/// <summary>
		/// Returns the internal list itself, so it reflects later adds and removes.
		/// </summary>
		public override System.Collections.ICollection Keys
		{
			get
			{
				return keys;
			}
		}

		public override void Clear()
		{
			// Both stores are cleared so Keys and the table stay in step.
			base.Clear ();
			keys.Clear();
		}


		public override void Remove(object key)
		{
			// Removing a missing key changes neither store, so the two stay in step.
			base.Remove (key);
			keys.Remove(key);
		}
		public override IDictionaryEnumerator GetEnumerator()
		{
			// Enumerating the table yields entries in the base Hashtable's order, not add order;
			// only Keys preserves add order.
			return base.GetEnumerator ();
		}
	}
}
