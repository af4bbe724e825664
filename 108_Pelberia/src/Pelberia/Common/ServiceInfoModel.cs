using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using System.IO;

namespace Pelberia.Common
{
	/// <summary>
	/// 外键表的关系结构类
	/// </summary>
	public class TableRelaKey_Ex
	{
		public TableRelaKey_Ex()
		{
		
		}

		#region PrivateProperty
		/// <summary>
		/// 服务ID
		/// </summary>
		private string cserviceId;

		/// <summary>
		/// 外键表的ID
		/// </summary>
		private string foreignTableId;
		
		/// <summary>
		/// 外键字段的ID
		/// </summary>
		private string foreignFieldId;
        
		/// <summary>
		/// 外键字段的英文名
		/// </summary>
		private string foreignFieldEname;
		
		/// <summary>
		/// 主键表的ID
		/// </summary>
		private string pkTableId;
		
		/// <summary>
		/// 主键字段的ID
		/// </summary>
		private string pkFieldId;
		
		/// <summary>
		/// 主键字段的英文名
		/// </summary>
		private string pkFieldEname;
		
		/// <summary>
		/// 主键字段的中文名
		/// </summary>
		private string pkFieldCname;
		
		/// <summary>
		/// 主键字段的数据类型
		/// </summary>
		private string pkFieldType;
		
		/// <summary>
		/// 主键字段的最大长度
		/// </summary>
		private int pkFieldMax_length;

		/// <summary>
		/// 是否是条件字段
		/// </summary>
		private int is_condition;

		/// <summary>
		/// 条件字段的排序
		/// </summary>
		private int conditionOrder;

		/// <summary>
		/// 是否在列表页面显示
		/// </summary>
		private int is_list;

		/// <summary>
		/// 在列表页面显示的排序
		/// </summary>
		private int listOrder;

		/// <summary>
		/// 是否录入（最终录入结果）
		/// </summary>
		private int is_inputValue;

		/// <summary>
		/// 是否显示（最终显示结果）
		/// </summary>
		private int is_dispValue;

		/// <summary>
		/// 增加操作：0未做，1已做；修改了服务之后，点击保存，所要做的用于跟数据库该服务记录确定该表是否增删改的标志位
		/// </summary>
		private string addId;
		#endregion


		#region PublicProperty



		/// <summary>
		/// Per the field comment, 0 means the add is not yet done and 1 means done; it is kept as a
		/// string, not a number.
		/// </summary>
		public string AddId
		{
			get
			{
				return this.addId;
			}
			set
			{
				this.addId = value;
			}
		}
		/// <summary>
		/// 服务ID
		/// </summary>
		public string CserviceId
		{
			get
			{
				return this.cserviceId;
			}
			set
			{
				this.cserviceId = value;
			}
		}


		/// <summary>
		/// 外键表的ID
		/// </summary>
		public string ForeignTableId
		{
			get
			{
				return this.foreignTableId;
			}
			set
			{
				this.foreignTableId = value;
			}
		}


		/// <summary>
		/// 外键字段的ID
		/// </summary>
		public string ForeignFieldId
		{
			get
			{
				return this.foreignFieldId;
			}
			set
			{
				this.foreignFieldId = value;
			}
		}

		/// <summary>
		/// 外键字段的英文名
		/// </summary>
		public string ForeignFieldEname
		{
			get
			{
				return this.foreignFieldEname;
			}
			set
			{
				this.foreignFieldEname = value;
			}
		}

		/// <summary>
		/// 主键表的ID
		/// </summary>
		public string PkTableId
		{
			get
			{
				return this.pkTableId;
			}
			set
			{
				this.pkTableId = value;
			}
		}

		/// <summary>
		/// 主键字段的ID
		/// </summary>
		public string PkFieldId
		{
			get
			{
				return this.pkFieldId;
			}
			set
			{
				this.pkFieldId = value;
			}
		}

		/// <summary>
		/// 主键字段的英文名
		/// </summary>
		public string PkFieldEname
		{
			get
			{
				return this.pkFieldEname;
			}
			set
			{
				this.pkFieldEname = value;
			}
		}

		/// <summary>
		/// 主键字段的中文名
		/// </summary>
		public string PkFieldCname
		{
			get
			{
				return this.pkFieldCname;
			}
			set
			{
				this.pkFieldCname = value;
			}
		}

		/// <summary>
		/// 主键字段的数据类型
		/// </summary>
		public string PkFieldType
		{
			get
			{
				return this.pkFieldType;
			}
			set
			{
				this.pkFieldType = value;
			}
		}

		/// <summary>
		/// 主键字段的最大长度
		/// </summary>
		public int PkFieldMax_length
		{
			get
			{
				return this.pkFieldMax_length;
			}
			set
			{
				this.pkFieldMax_length = value;
			}
		}

		/// <summary>
		/// 是否条件
		/// </summary>
		public int Is_condition
		{
			// This flag is kept as an int, like the other Is_ flags, rather than as a bool.
			get
			{
				return this.is_condition;
			}
			set
			{
				this.is_condition = value;
			}
		}
		
		/// <summary>
		/// 条件排序
		/// </summary>
		public int ConditionOrder
		{
			get
			{
				return this.conditionOrder;
			}
			set
			{
				this.conditionOrder = value;
			}
		}

		/// <summary>
		/// 是否显示（列表页面）
		/// </summary>
		public int Is_list
		{
			get
			{
                return this.is_list;
			}
			set
			{
                this.is_list = value;
			}
		}
		
		/// <summary>
		/// 显示排序
		/// </summary>
		public int ListOrder
		{
			get
			{
				return this.listOrder;
			}
			set
			{
				this.listOrder = value;
			}
		}
		/// <summary>
		/// 是否录入（最终录入结果）
		/// </summary>
		public int Is_inputValue
		{
			get
			{
				return this.is_inputValue;
			}
			set
			{
				this.is_inputValue = value;
			}
		}

		/// <summary>
		/// 是否显示（最终显示结果）
		/// </summary>
		public int Is_dispValue
		{
			get
			{
				return this.is_dispValue;
			}
			set
			{
				this.is_dispValue = value;
			}
		}

		#endregion
	}


	/// <summary>
	///  将service对象序列化为XmlDocument对象
	/// </summary>
	public class ServiceXmlWriter
	{
		#region "private parameter"
		/// <summary>
		/// A reference to the source XMLDocument 
		/// </summary>
		public XmlDocument xmlDoc=new XmlDocument();
		
		/// <summary>
		/// XML file Encoding
		/// </summary>
		private string fileEncode="utf-8";

		/// <summary>
		/// XML root element name
		/// </summary>
		private string rootElement="Definition";


		#endregion


		#region"Public Function"

		/// <summary>
		/// Initial the XML file ,load xml file in memory
		/// </summary>
		public ServiceXmlWriter()
		{

			// The document starts as an empty Definition root with a UTF-8 declaration; callers
			// hang their elements under DocumentElement.
			string xmlstremp= string.Format("<?xml version='1.0' encoding='{0}'?><{1} ></{1}>",fileEncode,rootElement);

			xmlDoc.Load(new StringReader(xmlstremp));

		}


		/// <summary>
		/// 将子节点加入到父节点中
		/// </summary>
		/// <param name="childElement"></param>
		/// <param name="parentElement"></param>
		public void AppendChildElement(XmlElement childElement,XmlElement parentElement)
		{

			// AppendChild moves childElement if it already has a parent, so one element cannot sit
			// under two parents.
			parentElement.AppendChild(childElement);

		}

		/// <summary>
		/// 创建XML文件中的一个元素
		/// </summary>
		/// <param name="strName">元素名称</param>
		/// <param name="strInnerText"></param>
		/// <returns></returns>
		public XmlElement CreateElement(string strName,string strInnerText)
		{
			// The element is created by this writer's xmlDoc, so it can only be appended to nodes
			// of that same document.
			XmlElement itemElement = xmlDoc.CreateElement(strName);
			// InnerText escapes markup characters, so the text is stored as plain content and
			// never parsed as child elements.
			itemElement.InnerText = strInnerText;
			return itemElement;
		}

		/// <summary>
		/// Write the xml document
		/// </summary>
		/// <param name="filePath">文件路径</param>
		/// <param name="fileName">文件名称</param>
		/// <returns></returns>
		public bool WriteFile(string filePath,string fileName)
		{
			bool bReturn=true;
			
			try
			{
				// The path is joined with a backslash, so a filePath that already ends in one
				// gives a doubled separator.
				string filePathName = filePath + "\\"+ fileName ;
				xmlDoc.Save(filePathName);		
				
			}
			catch(Exception)
			{
				// Any save failure, such as a bad path or denied access, is swallowed and shows up
				// only as a false return value.
				bReturn = false;
			}
	
			return bReturn;
		}

		#endregion
 
	}
}
