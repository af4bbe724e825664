using System;

namespace Pelberia.Common
{
	/// <summary>
	/// 存储结果集所在的数据单元格
	/// </summary>
	public class Storage
	{
		
		/// <summary>
		/// 存储ID
		/// </summary>
		private string storageId;

		/// <summary>
		/// 行ID
		/// </summary>
		private string rowIndexId;

		/// <summary>
		/// 列ID
		/// </summary>
		private string cellIndexId;

		/// <summary>
		/// 报表ID
		/// </summary>
		private string reportId;

		/// <summary>
		/// 数据类型
		/// </summary>
		private string dataType;

		/// <summary>
		/// 数据
		/// </summary>
		private string dataValue;

		/// <summary>
		/// 有效性
		/// </summary>
		private bool valid;

		/// <summary>
		/// 创建人
		/// </summary>
		private string cjr;

		/// <summary>
		/// 创建日期
		/// </summary>
		private DateTime cjsj;

		/// <summary>
		/// 更新人
		/// </summary>
		private string xgr;

		/// <summary>
		/// 更新日期
		/// </summary>
		private DateTime xgsj;

		/// <summary>
		/// 排序
		/// </summary>
		private int order;

		/// <summary>
		/// Storage holds one report cell, found by its report, row and column IDs; the value is
		/// kept as a string together with its data type name.
		/// </summary>
		public string StorageId
		{
			get{ return this.storageId;}
			set{storageId=value;}
		}

		public string RowIndexId
		{
			get{ return this.rowIndexId;}
			set{rowIndexId=value;}
		}

		public string CellIndexId
		{
			get{ return this.cellIndexId;}
			set{cellIndexId=value;}
		}

		public string ReportId
		{
			get{ return this.reportId;}
			set{reportId=value;}
		}
		public string DataType
		{
			get{ return this.dataType;}
			set{dataType=value;}
		}

		public string DataValue
		{
			get{ return this.dataValue;}
			set{dataValue=value;}
		}

		/// <summary>
		/// Valid defaults to false until it is set.
		/// </summary>
		public bool Valid
		{
			get{ return this.valid;}
			set{valid=value;}
		}
		public string Cjr
		{
			get{ return this.cjr;}
			set{cjr=value;}
		}
		/// <summary>
		/// Cjsj and Xgsj default to DateTime.MinValue when they are not set.
		/// </summary>
		public DateTime Cjsj
		{
			get{ return this.cjsj;}
			set{cjsj=value;}
		}

		public string Xgr
		{
			get{ return this.xgr;}
			set{xgr=value;}
		}

		public DateTime Xgsj
		{
			get{ return this.xgsj;}
			set{xgsj=value;}
		}
		public int Order
		{
			get{ return this.order;}
			set{order=value;}
		}

	}
}
