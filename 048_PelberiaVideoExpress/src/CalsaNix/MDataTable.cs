using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.IO;
using System.Globalization;


namespace CalsaNix
{

	/// <summary>
	/// One table row that keeps two parallel lists, the original and current values, each indexed
	/// by column ordinal. Both lists must stay the same length as the table's Columns.
	/// </summary>
	public class MDataRow : IXmlSerializable, INotifyPropertyChanged
	{
		#region Private Members

		/// <summary>
		/// A list of all the column data in the row table
		/// </summary>
		private List<Object> orig;

		/// <summary>
		/// The current values. The Field and SetField methods without a version read and write this
		/// list.
		/// </summary>
		private List<Object> items;

		/// <summary>
		/// The Data Table that contains this row
		/// </summary>
		private MDataTable parent;

		private MRowState rowstate;
		#endregion

		#region Ctor
		public MDataRow(MDataTable parent)
		{
			this.parent = parent;
			// Both lists are pre-filled with nulls so that index assignment works. A row created
			// before columns are added starts with zero slots.
			items = new List<object>(parent.Columns.Count);
			orig = new List<object>(parent.Columns.Count);

			for (int i = 0; i < parent.Columns.Count; i++)
			{
				// Add the place holders so we can fill them later with the [] operators
				orig.Add(null);
				items.Add(null);
			}

			// Initial state
			rowstate = MRowState.Unchanged;
		}
		#endregion

		#region Public Member Properties

		public MRowState RowState
		{
			get { return rowstate; }
			set { rowstate = value; }
		}

		/// <summary>
		/// Gets this rows table.
		/// </summary>
		public MDataTable Table
		{
			get { return parent; }
			set { parent = value; }
		}


		/// <summary>
		/// A binding hook that returns the row itself. Its setter expects a PropertyValueChange;
		/// any other value makes changedValue null and throws.
		/// </summary>
		public object MySelf
		{
			get { return this; }
			set
			{
				PropertyValueChange changedValue = value as PropertyValueChange;
				this[changedValue.PropertyName] = changedValue.Value;
			}

		}
		#endregion

		#region Private Properties

		/// <summary>
		/// This Constructor for internal use only, it does not setup the lists to 
		/// the propper sizes. Do not invoke this constructor outside of this class
		/// </summary>
		private MDataRow()
		{
		}
		#endregion

		#region Public Functions
		/// <summary>
		/// Returns an exact copy of this row, this can be used to take snapshots of the current state of the data.
		/// </summary>
		/// <returns></returns>
		public MDataRow CloneRow()
		{
			// This is a shallow copy: the lists are new, but the field objects and the parent
			// table are shared. The clone is not added to any row collection and has no
			// PropertyChanged subscribers.
			return new MDataRow { orig = new List<object>(orig), items = new List<object>(items), parent = parent, rowstate = rowstate };
		}

		///<summary>
		/// Prepares string values read in from an Xml MDatatable for .Net manipulation
		///</summary>
		public string HtmlDecode(string stringToEncode)
		{
			return HttpUtility.HtmlDecode(stringToEncode);
		}

		///<summary>
		/// Prepares string values to be Xml encoded for MDatatable transmission
		///</summary>
		public string HtmlEncode(string stringToEncode)
		{
			return HttpUtility.HtmlEncode(stringToEncode);
		}

		/// <summary>
		/// Gets or Sets a field value from a DataRow. This Setter is untyped. This data is from the orogional source.
		/// </summary>
		public Object this[int index]
		{
			get
			{
				return Field<Object>(index);
			}
			set
			{
				SetField<Object>(index, value);
			}
		}
		/// <summary>
		/// Gets or Sets a field value in the table using the name of the column
		/// </summary>
		/// <param name="fieldname"></param>
		/// <returns></returns>
		public Object this[String fieldname]
		{
			get
			{
				return Field<Object>(fieldname);
			}
			set
			{
				SetField<Object>(fieldname, value);
			}
		}

		/// <summary>
		/// Commits the current values into the origional state, the rowstate is changed to unchanged.
		/// </summary>
		public void AcceptChanges()
		{
			for (int i = 0; i < items.Count; i++)
			{
				// This copies current into original slot by slot, so after the call both versions
				// hold the same references.
				orig[i] = items[i];
			}
			rowstate = MRowState.Unchanged;
		}

		/// <summary>
		/// Gets a field from a row with respect to rowversion. (this is the fastest but not recommented, because you could change to a differant table without knowing about it.)
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public T Field<T>(int index)
		{
			// This reads the current version with a direct cast. A wrong T throws
			// InvalidCastException, and a null cast to a value type throws too.
			return (T)items[index];
		}

		/// <summary>
		/// Gets a field from a row with respect to column name.
		/// </summary>
		/// <param name="columnName"></param>
		/// <returns></returns>
		public T Field<T>(string columnName)
		{
			// throw argument if cannot find column.
			int index = parent.Columns.GetColumnIndex(columnName);
			return Field<T>(index, MRowVersion.Current);
		}

		/// <summary>
		/// Gets a field from a row with respect to rowversion. (this is the fastest but not recommented, because you could change to a differant table without knowing about it.)
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public T Field<T>(int index, MRowVersion rowversion)
		{
			// Any version other than Original or Current ends in the "Column Not Found" exception,
			// even though the column index is valid.
			switch (rowversion)
			{
				case MRowVersion.Original:
					return (T)orig[index];
				case MRowVersion.Current:
					return (T)items[index];
			}
			throw new MDataException("Column Not Found");
		}

		/// <summary>
		/// Gets a field from a row with respect to rowversion, specify the column name and it returns an object of type T.
		/// </summary>
		/// <param name="columnName"></param>
		/// <returns></returns>
		public T Field<T>(string columnName, MRowVersion rowversion)
		{
			// throw argument if cannot find column.
			int index = parent.Columns.GetColumnIndex(columnName);
			return Field<T>(index, rowversion);

		}

		/// <summary>
		/// Sets a field value from a DataRow (updates type information). Be careful with dates passed in. Use the default Kiosk Time (CultureInfo.InvariantCulture) as the ToString!!!
		/// </summary>
		/// <param name="index"></param>
		/// <param name="value"></param>
		public void SetField<T>(int index, T value)
		{
			// Added and Deleted rows keep their state, so a new row edited before saving is still
			// sent as Added, not Modified.
			if (rowstate != MRowState.Added
				&& rowstate != MRowState.Deleted)
			{
				rowstate = MRowState.Modified;
			}
			_SetField<T>(index, MRowVersion.Current, value);
			// The change event is always raised as "MySelf", whatever column changed.
			OnPropertyChanged("MySelf");

		}
		/// <summary>
		/// Sets a field value from a DataRow (updates type information). Be careful with dates passed in. Use the default Kiosk Time (CultureInfo.InvariantCulture) as the ToString!!!
		/// </summary>
		/// <param name="columnName"></param>
		/// <param name="value"></param>
		public void SetField<T>(string columnName, T value)
		{
			// throw argument if cannot find column.
			int index = parent.Columns.GetColumnIndex(columnName);
			// The value is boxed to object so it goes through the int overload, which sets the row
			// state and raises the change event.
			SetField(index, (object)value);
		}

		/// <summary>
		/// TryGetField is used for view bindings where a column need not exist
		/// </summary>
		/// <param name="columnName"></param>
		/// <param name="ans"></param>
		/// <returns></returns>
		public bool TryGetField(string columnName, out object ans)
		{
			ans = null;
			int index;

			// A missing column is reported as false here instead of throwing, unlike the indexers.
			if (!parent.Columns.TryGetColumnIndex(columnName, out index))
				return false;

			ans = this[index];
			return true;
		}

		/// <summary>
		/// Sets the row state of this row to deleted
		/// </summary>
		public void Delete()
		{
			rowstate = MRowState.Deleted;
		}
		#endregion

		#region INotifyPropertyChanged Members

		/// <summary>
		/// This event fires if any property on the object changes. If you're using a frame work 
		/// it should be able to do data binding the great!
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string property)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(property));
		}

		#endregion

		#region Package Scope Methods

		/// <summary>
		/// Used by helper classes you should not need to use this
		/// </summary>
		/// <param name="defaultValue"></param>
		public void _AddColumn(object defaultValue)
		{
			// Both lists grow together so they stay the same length as the columns.
			items.Add(defaultValue);
			orig.Add(defaultValue);
		}

		/// <summary>
		/// Used by helper classes you should not need to use this
		/// <param name="defaultValue"></param>
		public void _RemoveColumn(int i)
		{
			// As with _AddColumn, both lists shrink together so they keep lining up by index.
			items.RemoveAt(i);
			orig.RemoveAt(i);
		}

		/// <summary>
		/// Sets a field value to an explicit row version. This method performs no argument checking and disables notification events. Handle with extreme case use this method to suppress notification events and performing a batch of data load operations.
		/// </summary>
		/// <param name="index"></param>
		/// <param name="rowver"></param>
		/// <param name="value"></param>
		public void _SetField<T>(int index, MRowVersion rowver, T value)
		{
			// This bypasses the row-state change and PropertyChanged, so bulk loads do not mark
			// rows Modified.
			switch (rowver)
			{
				case MRowVersion.Original:
					orig[index] = value;
					break;
				case MRowVersion.Current:
					items[index] = value;
					break;
				default:
					throw new NotImplementedException("Invalid Row Version");
			}
		}

		/// <summary>
		///  Sets a field value with respect to a rowversion and a column name.
		/// </summary>
		/// <param name="columnName"></param>
		/// <param name="rowver"></param>
		/// <param name="value"></param>
		public void _SetField<T>(string columnName, MRowVersion rowver, T value)
		{
			int index = parent.Columns.GetColumnIndex(columnName);
			_SetField<T>(index, rowver, value);
		}


		#endregion

		#region IXmlSerializable Members

		public System.Xml.Schema.XmlSchema GetSchema()
		{
			return null;
		}

		public void ReadXml(XmlReader reader)
		{

			// If the reader is not on a row element, nothing is read. The caller's loop relies on
			// this call consuming the whole row.
			if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "row")
			{
				reader.ReadStartElement("row");

				String type;
				String fieldname;
				String data;
				object value;
				// The state is read from the "data" element. The reader is already there after
				// ReadStartElement("row"), which must come first.
				string rowstate = reader.GetAttribute("state");

				reader.ReadStartElement("data"); // ignore attribute
				this.rowstate = DataTypeConverter.RowStateFromString(rowstate);
				// Elements are matched to columns by fieldname, not position. Fields with no
				// element stay null, and an unknown fieldname throws.
				while (reader.LocalName == "element")
				{
					type = reader.GetAttribute("type");
					fieldname = reader.GetAttribute("fieldname");
					if (!reader.IsEmptyElement)
					{
						reader.ReadStartElement("element");
						data = HtmlDecode(reader.ReadContentAsString());
						value = DataTypeConverter.ConvertFromString(type, data);
						// Values from XML go straight to Current with no state change; the row
						// state comes from the attribute.
						_SetField(fieldname, MRowVersion.Current, value);
						// ending element checked in above if
						reader.ReadEndElement();
					}
					else
					{
						reader.ReadStartElement("element");
						// if is itempty element then the there is nothing in the database the data will still come through as a null value and will be set in the db
					}
				}
				reader.ReadEndElement();

				//if there is any more data this is the orignal information
				if (reader.LocalName == "data")
				{
					if (reader.GetAttribute("state") != "Unchanged")
					{
						throw new ArgumentException("The thing after the data is not an original form of the data");
					}
					reader.ReadStartElement("data");
					while (reader.LocalName == "element")
					{
						type = reader.GetAttribute("type");
						fieldname = reader.GetAttribute("fieldname");
						if (!reader.IsEmptyElement)
						{
							reader.ReadStartElement();
							data = HtmlDecode(reader.ReadContentAsString());
							value = DataTypeConverter.ConvertFromString(type, data);
							_SetField(fieldname, MRowVersion.Original, value);
							reader.ReadEndElement();
						}
						else
						{
							reader.ReadStartElement("element"); // empty element, skip it
						}
					}
					reader.ReadEndElement();
				}
				else
				{
					// no original so original = current
					for (int i = 0; i < items.Count; i++)
					{
						orig[i] = items[i];
					}
				}
				reader.ReadEndElement(); // read end of row

			}
		}

		public void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("row");

			writer.WriteStartElement("data");
			writer.WriteAttributeString("state", rowstate.ToString());
			for (int i = 0; i < items.Count; i++)
			{
				Object data = items[i];
				// Null fields are left out entirely. On read, a missing element leaves the field
				// null, which keeps the round trip consistent.
				if (data != null)
				{
					System.Type type = data.GetType();
					writer.WriteStartElement("element");
					writer.WriteAttributeString("type", type.ToString());
					writer.WriteAttributeString("fieldname", Table.Columns[i].ColumnName);
					// Dates and time spans use the converter's invariant format, which
					// ConvertFromString can parse back. Everything else is sent as HTML-encoded
					// ToString() text.
					if (type.ToString() == "System.DateTime" || type.ToString() == "System.TimeSpan" || type.ToString() == "MySql.Data.Types.MySqlDateTime")
					{
						writer.WriteString(DataTypeConverter.ConvertToString(data));
					}
					else
					{
						writer.WriteString(HtmlEncode(data.ToString()));
					}
					writer.WriteEndElement();
				}
			}
			writer.WriteEndElement();

			//if rowstate is modifed add orignal data this will add orignal field names and orignal things that may have changed from the orignal data
			if (rowstate == MRowState.Modified)
			{
				writer.WriteStartElement("data");
				writer.WriteAttributeString("state", "Unchanged");
				for (int i = 0; i < orig.Count; i++)
				{
					Object data = orig[i];
					if (data != null)
					{
						System.Type type = data.GetType();
						writer.WriteStartElement("element");
						writer.WriteAttributeString("type", type.ToString());
						writer.WriteAttributeString("fieldname", Table.Columns[i].ColumnName);
						if (type.ToString() == "System.DateTime" || type.ToString() == "System.TimeSpan" || type.ToString() == "MySql.Data.Types.MySqlDateTime")
						{
							writer.WriteString(DataTypeConverter.ConvertToString(data));
						}
						else
						{
							writer.WriteString(HtmlEncode(data.ToString()));
						}
						writer.WriteEndElement();
					}
				}
				writer.WriteEndElement();
			}

			writer.WriteEndElement();
		}
		#endregion

		#region Typed Helper Members

		/// <summary>
		/// The typed getters return a default for a missing or empty column: an empty string, 0,
		/// false, or null. Text that is present but malformed still throws from Parse.
		/// </summary>
		public String GetString(String strFieldName)
		{
			object tempData;
			if (TryGetField(strFieldName, out tempData))
			{
				if (this[strFieldName] == null)
				{
					return String.Empty;
				}
				else
				{
					return this[strFieldName].ToString();
				}
			}

			return String.Empty;
		}

		public Int32 GetInt(String strFieldName)
		{
			object tempData;
			if (TryGetField(strFieldName, out tempData))
			{
				if (this[strFieldName] == null || this[strFieldName].ToString().Trim() == String.Empty)
					return 0;
				else
					return Int32.Parse(this[strFieldName].ToString(), CultureInfo.InvariantCulture);
			}

			return 0;
		}

		public uint GetUInt(String strFieldName)
		{
			object tempData;
			if (TryGetField(strFieldName, out tempData))
			{
				if (this[strFieldName] == null || this[strFieldName].ToString().Trim() == String.Empty)
					return 0;
				else
					return uint.Parse(this[strFieldName].ToString(), CultureInfo.InvariantCulture);
			}

			return 0;
		}

		public Int64 GetLong(String strFieldName)
		{
			object tempData;
			if (TryGetField(strFieldName, out tempData))
			{
				if (this[strFieldName] == null || this[strFieldName].ToString().Trim() == String.Empty)
					return 0;
				else
					return Int64.Parse(this[strFieldName].ToString(), CultureInfo.InvariantCulture);
			}

			return 0;
		}

		public Boolean GetBool(String strFieldName)
		{
			object tempData;
			if (TryGetField(strFieldName, out tempData))
			{
				if (this[strFieldName] == null || this[strFieldName].ToString().Trim() == String.Empty)
					return false;
				else
				{
					bool tempvar;
					if (Boolean.TryParse(this[strFieldName].ToString(), out tempvar))
						return tempvar;
					else
						return Int32.Parse(this[strFieldName].ToString(), CultureInfo.InvariantCulture) == 1;
				}
			}

			return false;
		}

		public Double GetDouble(String strFieldName)
		{
			object tempData;
			if (TryGetField(strFieldName, out tempData))
			{
				if (this[strFieldName] == null || this[strFieldName].ToString().Trim() == String.Empty)
					return 0;
				else
					return Double.Parse(Convert.ToString(this[strFieldName], CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
			}

			return 0;
		}

		public DateTime? GetDateTime(String strFieldName)
		{
			object tempData;
			if (TryGetField(strFieldName, out tempData))
			{
				DateTime value;
				// A value that cannot be parsed, or one equal to DateTime.MinValue (the zero-date
				// marker), gives null instead of throwing.
				if (this[strFieldName] == null || this[strFieldName].ToString().Trim() == String.Empty ||
					!DateTime.TryParse(Convert.ToString(this[strFieldName], CultureInfo.InvariantCulture), CultureInfo.InvariantCulture, DateTimeStyles.None, out value) ||
					value == DateTime.MinValue)
					return null;
				else
					return value;
			}

			return null;
		}

		public TimeSpan? GetTimeSpan(String strFieldName)
		{
			object tempData;
			if (TryGetField(strFieldName, out tempData))
			{
				if (this[strFieldName] == null || this[strFieldName].ToString().Trim() == String.Empty)
					return null;
				else
					return System.TimeSpan.Parse(this[strFieldName].ToString(), CultureInfo.InvariantCulture);
			}

			return null;
		}
		#endregion
	}

	/// <summary>
	/// This is the payload that MDataRow.MySelf expects: a column name and the new value for it.
	/// </summary>
	public class PropertyValueChange
	{
		private string _propertyName;
		private object _value;

		public object Value
		{
			get { return _value; }
		}

		public string PropertyName
		{
			get { return _propertyName; }
		}

		public PropertyValueChange(string propertyName, object value)
		{
			_propertyName = propertyName;
			_value = value;
		}
	}

	/// <summary>
	/// The row list for one table. Every row in it is expected to have one slot per column of the
	/// table.
	/// </summary>
	public class MDataRowCollection : IXmlSerializable, IEnumerable<MDataRow>
	{
		#region Class variables

		private List<MDataRow> items;
		private MDataTable table;
		#endregion

		#region Public Properties

		public MDataTable Table
		{
			get { return table; }
			set { table = value; }
		}

		public MDataRow this[int index]
		{
			get { return items[index]; }
			set { items[index] = value; }
		}

		public int Count
		{
			get { return items.Count; }
		}

		public List<MDataRow> Items
		{
			get
			{
				return items;
			}
		}

		#endregion

		#region Constructors

		public MDataRowCollection(MDataTable table)
		{
			this.table = table;
			items = new List<MDataRow>();
		}

		#endregion

		#region Public Methods

		public void Add(MDataRow row)
		{
			items.Add(row);
			row.Table = table;
			// Adding a row always marks it Added, overwriting whatever state it had.
			row.RowState = MRowState.Added;
		}

		#endregion

		#region Internal Methods

		public void _AddColumn(object defaultValue)
		{
			for (int i = 0; i < items.Count; i++)
			{
				items[i]._AddColumn(defaultValue);
			}
		}

		public void _RemoveColumn(int index)
		{
			for (int i = 0; i < items.Count; i++)
			{
				items[i]._RemoveColumn(index);
			}
		}

		#endregion

		#region IXmlSerializable Members

		public XmlSchema GetSchema()
		{
			return null;
		}

		public void ReadXml(XmlReader reader)
		{
			// An empty <rows/> has no end tag, so only the start is consumed. Calling
			// ReadEndElement here would fail.
			if (reader.LocalName == "rows" && reader.IsEmptyElement)
			{
				reader.ReadStartElement("rows"); // no Rows so we do want to remove the rows element from the xml
				return;
			}
			reader.ReadStartElement("rows");

			while (reader.LocalName == "row") //check for next column
			{
				// NewRow sizes the row from the columns, so the columns must be read before the
				// rows. The row goes into the list directly, so it is not forced to Added; ReadXml
				// sets its state from the XML.
				MDataRow row = table.NewRow();
				items.Add(row);
				row.ReadXml(reader);
			}
			reader.ReadEndElement();
		}

		public void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("rows");
			for (int i = 0; i < items.Count; i++)
			{
				items[i].WriteXml(writer);
			}
			writer.WriteEndElement();
		}

		#endregion

		#region IEnumerable<MDataRow> Members

		public IEnumerator<MDataRow> GetEnumerator()
		{
			// List<T>.GetEnumerator returns a struct that already implements
			// IEnumerator<MDataRow>, so the cast boxes it and succeeds.
			return items.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return items.GetEnumerator();
		}

		#endregion
	}

	/// <summary>
	/// A column description. DefaultValue and ColumnMapping are not part of its XML form.
	/// </summary>
	public class MDataColumn : IXmlSerializable
	{
		#region Private Members

		private string columnName;
		private Type dataType;
		private int maxLength;
		private int ordinalNumber;
		private MDataTable table;
		private object defaultValue;

		#endregion

		public MDataColumn()
		{
		}

		#region Public Member Variables

		public int Ordinal
		{
			get { return ordinalNumber; }
			set { ordinalNumber = value; }
		}

		public string ColumnName
		{
			get { return columnName; }
			set { columnName = value; }
		}

		public int MaxLength
		{
			get { return maxLength; }
			set { maxLength = value; }
		}

		public Type DataType
		{
			get { return dataType; }
			set { dataType = value; }
		}

		public MDataTable Table
		{
			get { return table; }
			set { table = value; }
		}

		public object DefaultValue
		{
			get { return defaultValue; }
			set { defaultValue = value; }
		}

		public string ColumnMapping { get; set; }
		
		#endregion

		#region IXmlSerializable Members

		XmlSchema IXmlSerializable.GetSchema()
		{
			return null;
		}

		void IXmlSerializable.ReadXml(XmlReader reader)
		{
			reader.ReadStartElement("column");
			// Name
			reader.ReadStartElement("name");
			columnName = reader.ReadContentAsString();
			reader.ReadEndElement();
			// Data Type
			reader.ReadStartElement("datatype");
			// Type.GetType returns null when the name cannot be resolved, for example a type from
			// an assembly that is not loaded. The null is stored as-is.
			dataType = Type.GetType(reader.ReadContentAsString());
			reader.ReadEndElement();
			// Max Length;
			reader.ReadStartElement("maxlength");
			maxLength = Int32.Parse(reader.ReadContentAsString(),CultureInfo.InvariantCulture);
			reader.ReadEndElement();
			// Ordinal
			reader.ReadStartElement("ordinal");
			ordinalNumber = Int32.Parse(reader.ReadContentAsString(), CultureInfo.InvariantCulture);
			reader.ReadEndElement();
			reader.ReadEndElement(); // move to end element column

		}

		void IXmlSerializable.WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("column");
			writer.WriteStartElement("name");
			writer.WriteString(columnName);
			writer.WriteEndElement();
			writer.WriteStartElement("datatype");
			writer.WriteString(dataType.ToString());
			writer.WriteEndElement();
			writer.WriteStartElement("maxlength");
			writer.WriteString(maxLength.ToString(CultureInfo.InvariantCulture));
			writer.WriteEndElement();
			writer.WriteStartElement("ordinal");
			writer.WriteString(ordinalNumber.ToString(CultureInfo.InvariantCulture));
			writer.WriteEndElement();
			writer.WriteEndElement();
		}

		#endregion
	}

	public class MDataColumnCollection : IXmlSerializable
	{
		List<MDataColumn> columns;
		private MDataTable table;

		public MDataColumnCollection(MDataTable table)
		{
			columns = new List<MDataColumn>();
			this.table = table;
		}
		// used in Reading the xml
		public MDataColumnCollection()
		{
			columns = new List<MDataColumn>();
		}

		public int Count
		{
			get { return columns.Count; }
		}

		public MDataTable Table
		{
			get { return table; }
			set { table = value; }
		}

		public MDataColumn this[int index]
		{
			get
			{
				return columns[index];
			}
			set
			{
				columns[index] = value;
			}
		}

		/// <summary>
		/// Names are compared with an ordinal, case-sensitive Equals. The first match wins when
		/// names repeat.
		/// </summary>
		public bool TryGetColumnIndex(String columnName, out int columnIndex)
		{
			columnIndex = -1;
			for (int i = 0; i < columns.Count; i++)
			{
				if (columns[i].ColumnName.Equals(columnName))
				{
					columnIndex = i;
					return true;
				}
			}

			return false;
		}

		public int GetColumnIndex(String columnName)
		{
			for (int i = 0; i < columns.Count; i++)
			{
				if (columns[i].ColumnName.Equals(columnName))
					return i;
			}

			throw new IndexOutOfRangeException("Column not found '" + columnName + "'");
		}
		public MDataColumn this[string columnName]
		{
			get
			{
				return columns[GetColumnIndex(columnName)];
			}
			set
			{
				columns[GetColumnIndex(columnName)] = value;
			}
		}

		public void RemoveAt(int i)
		{
			// Only the upper bound is checked here. A negative index is left to List.RemoveAt to
			// reject.
			if (i > this.Count - 1)
			{
				throw new IndexOutOfRangeException();
			}
			columns.RemoveAt(i);
			for (int j = i; j < columns.Count; j++)
			{
				columns[j].Ordinal = j;
			}
			// The table must already be set; the parameterless constructor leaves it null.
			table.Rows._RemoveColumn(i);
		}

		public void Add(string columnName, Type dataType)
		{
			MDataColumn col = new MDataColumn();
			col.ColumnName = columnName;
			col.DataType = dataType;
			Add(col);
		}

		public void Add(MDataColumn column)
		{
			columns.Add(column);
			column.Table = table;
			// The ordinal is the position after appending, so it matches the row slot that
			// _AddColumn adds next.
			column.Ordinal = Count - 1;
			table.Rows._AddColumn(column.DefaultValue);
		}

		XmlSchema IXmlSerializable.GetSchema()
		{
			throw new NotImplementedException();
		}

		void IXmlSerializable.ReadXml(XmlReader reader)
		{
			reader.ReadStartElement("columns");
			while (reader.LocalName == "column") //check for next column
			{
				MDataColumn column = new MDataColumn();
				// Columns read from XML are added to the list directly, not through Add, so
				// existing rows get no new slot and ordinals come from the XML.
				column.Table = table;
				((IXmlSerializable)column).ReadXml(reader);
				columns.Add(column);
			}
			// An empty list is assumed to come from a self-closing <columns/>, which has no end
			// tag. Any other case consumes </columns>.
			if (columns.Count > 0)
				reader.ReadEndElement(); // balance the read start element, there are magically two close tags after all columns are read ex: </columns></columns> because we read two when we start hence the check

		}

		void IXmlSerializable.WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("columns");
			for (int i = 0; i < columns.Count; i++)
			{
				((IXmlSerializable)columns[i]).WriteXml(writer);
			}
			writer.WriteEndElement();
		}
	}
	public class MDataTable : IXmlSerializable
	{
		#region Public Member Variables

		public readonly MDataRowCollection Rows;
		public readonly MDataColumnCollection Columns;
		public string TableName;
		#endregion

		#region Constructors
		public MDataTable()
		{
			Columns = new MDataColumnCollection(this);
			Rows = new MDataRowCollection(this);
		}

		public static String HtmlDecode(string stringToEncode)
		{
			return HttpUtility.HtmlDecode(stringToEncode);
		}

		/// <summary>
		/// Creates an instance of the DataTable object using the Xml String. 
		/// </summary>
		/// <param name="inXML"></param>
		public MDataTable(String inXML)
		{
			Columns = new MDataColumnCollection(this);
			Rows = new MDataRowCollection(this);

			// The table is read at construction and the reader is never disposed. The text must
			// start with <MDataTable> or <datatable>.
			XmlReader xmlreader = XmlReader.Create(new StringReader(inXML));
			((IXmlSerializable)this).ReadXml(xmlreader);
		}
		public ObservableCollection<MDataRow> GetObservableCollection()
		{
			// This is a snapshot of the current rows. Later Rows.Add calls do not reach it, but
			// the row objects are shared.
			ObservableCollection<MDataRow> tempCollection = new ObservableCollection<MDataRow>();
			for (int i = 0; i < Rows.Count; i++)
			{
				MDataRow Temprow = Rows[i];

				tempCollection.Add(Temprow);
			}

			return tempCollection;
		}
		#endregion

		#region Public Member Functions
		/// <summary>
		/// Gets the Xml String that represents this DataTable. and all its rows and columns.
		/// </summary>
		public string GetXML()
		{
			StringWriter sw = new StringWriter();

			// flush the xml writer so its output reaches the string writer
			XmlWriter xmlWriter = XmlWriter.Create(sw);
			((IXmlSerializable)this).WriteXml(xmlWriter);
			xmlWriter.Flush();
			sw.Flush();
			return sw.ToString();
		}

		/// <summary>
		/// Creates a datatbale form an html xml string (if it has been encoded it will remove the encoding)
		/// </summary>
		/// <param name="html"></param>
		/// <returns></returns>
		public static MDataTable XMLToTable(string html)
		{
			string xml = HtmlDecode(html);
			// The table is taken from between the tempuri.org namespace close of the SOAP string
			// element and the last </string>. If the marker is missing, IndexOf gives -1, so the
			// start becomes the marker length minus one.
			int insertIndex = xml.IndexOf("tempuri.org/\">", StringComparison.OrdinalIgnoreCase) + "tempuri.org/\">".Length;
			int keydone = xml.LastIndexOf("</string>", StringComparison.OrdinalIgnoreCase);
			return new MDataTable(xml.Substring(insertIndex, keydone - insertIndex));
		}

		/// <summary>
		/// Creates a string form an html xml string (if it has been encoded it will remove the encoding)
		/// </summary>
		/// <param name="html"></param>
		/// <returns></returns>
		public static string XMLToString(string html)
		{
			string xml = HtmlDecode(html);
			int insertIndex = xml.IndexOf("tempuri.org/\">", StringComparison.OrdinalIgnoreCase) + "tempuri.org/\">".Length;
			int keydone = xml.LastIndexOf("</string>", StringComparison.OrdinalIgnoreCase);
			// The end tag is tried in order, first </string>, then </boolean>, then </int>. If
			// none is found, Substring throws.
			if (keydone < 0)
			{
				keydone = xml.LastIndexOf("</boolean>", StringComparison.OrdinalIgnoreCase);
			}
			if (keydone < 0)
			{
				keydone = xml.LastIndexOf("</int>", StringComparison.OrdinalIgnoreCase);
			}
			return xml.Substring(insertIndex, keydone - insertIndex);
		}

		/// <summary>
		/// Creates and adds a new row to the collection
		/// </summary>
		/// <returns></returns>
		public MDataRow NewRow()
		{
			// The row is not added to Rows. The caller must call Rows.Add, which also marks it
			// Added.
			MDataRow row = new MDataRow(this);
			return row;
		}
		#endregion

		#region IXmlSerializable Members

		XmlSchema IXmlSerializable.GetSchema()
		{
			return null;
		}

		void IXmlSerializable.ReadXml(XmlReader reader)
		{
			// An optional <MDataTable> wrapper is accepted, so both wrapped and bare <datatable>
			// input parse.
			if (reader.LocalName == "MDataTable")
			{
				reader.ReadStartElement("MDataTable");
			}
			reader.ReadStartElement("datatable");
			((IXmlSerializable)Columns).ReadXml(reader);
			Rows.ReadXml(reader);
			reader.ReadEndElement();
			if (reader.LocalName == "MDataTable")
			{
				reader.ReadEndElement();
			}
		}

		void IXmlSerializable.WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("datatable");
			// The version attribute is written but the reader never checks it.
			writer.WriteAttributeString("version", "0.01");
			((IXmlSerializable)Columns).WriteXml(writer);
			Rows.WriteXml(writer);
			writer.WriteEndElement();
		}

		#endregion
	}

	public class MDataRelationshipHelper
	{
		public static MDataRow[] GetRelatedRows(MDataTable dt, String columnName, object param)
		{
			List<MDataRow> ans = new List<MDataRow>();
			for (int i = 0; i < dt.Rows.Count; i++)
			{
				// A null field matches only a null param.
				// Boxed values match only when their types are the same, so an int 5 is not equal
				// to a long 5.
				if (object.Equals(dt.Rows[i].Field<object>(columnName), param))
					ans.Add(dt.Rows[i]);
			}

			return ans.ToArray();
		}
	}

	// This class define a relationship between two data table,
	// currently the data base does not support foreign keys on differant tables, 
	// (It will support this in the future) This is mainly used for xml serialization 
	// and table relations if you modify a foreign key in one of the rows and there 
	// is no primary key the code will think that it is a new row and insert a new row into the datatable upon Updating the database instead of modifying the already existing row.
	public class MDataRelationship
	{

		List<String> PrColumns;
		List<String> FrColumns;
		MDataTable PrTable;
		MDataTable FrTable;
		public MDataRelationship()
		{
			PrColumns = new List<String>();
			FrColumns = new List<String>();
		}

		public void SetTables(MDataTable PrimaryTable, MDataTable ForeignTable)
		{
			PrTable = PrimaryTable;
			FrTable = ForeignTable;
		}
		// The Primary Table key in this case would RowID
		// add primary key fields
		public void AddPrimaryKey(String KeyField)
		{
			PrColumns.Add(KeyField);
		}
		// The Foreign table key would be OID
		// add foreign key fileds
		public void AddForeignKey(String KeyField)
		{
			FrColumns.Add(KeyField);
		}

	}

	/// <summary>
	/// Used for Data Exceptions
	/// </summary>
	public class MDataException : Exception
	{
		/// <summary>
		/// The message is kept here and returned by the Message override. The base Exception is
		/// never given it.
		/// </summary>
		public string myMessage;

		public MDataException(string message)
		{
			myMessage = message;
		}

		public override string Message
		{
			get
			{
				return myMessage;
			}
		}

	}
}
