/*
 * Holds the settings of one search condition as plain get/set properties with no validation: table
 * and field identifiers and names, length, order, visibility, default value, match rule, type,
 * translation data and display and input text. ConditionInfos places each instance by OrderId and
 * then FieldEname, so within one collection that pair decides its position and must not repeat.
 */
using System;

namespace Pelberia.Common
{
	/// Description : 检索条件类
	public class ConditionInfo
	{
		public ConditionInfo()
		{
		}
		private string serviceId;
		private string tableEname;
		private string fieldEname;
		private string fieldCName;
		private string fieldAlias;
		private string fieldId;
		private int max_Length;
		private string translate;
		/// <summary>
		/// Copied into the sort key when the item is added to ConditionInfos, so changing OrderId
		/// or FieldEname afterwards does not move an item that is already stored.
		/// </summary>
		private int orderId;
		private int visibility;
		private string  defaultValue;
		private string matchRule;
		private string fieldType;
		private string tableId;
		private int istranslate;
		public string ServiceId
		{
			get{ return serviceId;}
			set{ serviceId = value;}
		}
		public string TableId
		{
			get{ return tableId;}
			set{ tableId = value;}
		}
		
		public string FieldId
		{
			get{ return fieldId;}
			set{ fieldId = value;}
		}
		
		public string TableEname
		{
			get{ return tableEname;}
			set{ tableEname = value;}
		}
		public string FieldEname
		{
			get{ return fieldEname;}
			set{ fieldEname = value;}
		}
		public string FieldCName
		{
			get{ return fieldCName;}
			set{ fieldCName = value;}
		}
		public string FieldAlias
		{
			get{ return fieldAlias;}
			set{ fieldAlias = value;}
		}
		public int Max_Length
		{
			get{ return max_Length;}
			set{ max_Length = value;}
		}
	
		public string Translate
		{
			get{ return translate;}
			set{ translate = value;}
		}
		public int OrderId
		{
			get{ return orderId;}
			set{ orderId = value;}
		}
		public int Visibility
		{
			get{ return visibility;}
			set{ visibility = value;}
		}
		public string DefaultValue
		{
			get{ return defaultValue;}
			set{ defaultValue = value;}
		}
		public string MatchRule
		{
			get{ return matchRule;}
			set{ matchRule = value;}
		}
		public string FieldType
		{
			get{ return fieldType;}
			set{ fieldType = value;}
		}
		public int Istranslate
		{
			get{ return istranslate;}
			set{ istranslate = value;}
		}

		/// <summary>
		/// Starts as an empty NoSortHashtable, so readers get a non-null table unless a caller
		/// assigns null.
		/// </summary>
		private NoSortHashtable translateHt = new NoSortHashtable();
		public NoSortHashtable TranslateHt
		{
			get{ return translateHt;}
			set{ translateHt = value;}
		}

		/// <summary>
		/// This and the other strings below start as String.Empty, while the fields declared above
		/// start as null or 0.
		/// </summary>
		private string dispValue = String.Empty;
		public string DispValue
		{
			get{ return dispValue;}
			set{ dispValue = value;}
		}
		private string intputValue = String.Empty;
		public string InputValue
		{
			get{ return intputValue;}
			set{ intputValue = value;}
		}

		private string fieldUnit = String.Empty;
		public string FieldUnit
		{
			get{ return fieldUnit;}
			set{ fieldUnit = value;}
		}

		private string fieldDesc = String.Empty;
		public string FieldDesc
		{
			get{ return fieldDesc;}
			set{ fieldDesc = value;}
		}

	

	}
}
