/*
 * Converts between text and typed values for the row XML format in MDataRow, where each value's
 * text is tagged with its runtime type name. ConvertFromString picks a parser by that type name,
 * and all number parsers use the invariant culture. ConvertToString handles only DateTime and
 * TimeSpan, and its output is read back by the matching cases of ConvertFromString.
 * RowStateFromString turns a row state name back into an MRowState.
 */
using System;
using System.Globalization;
using System.Text;

namespace CalsaNix
{
	///<summary>
	/// A class for converting data types to and from strings
	///</summary>
	public class DataTypeConverter
	{
		///<summary>
		/// Converts a string to a t type
		///</summary>
		public static object ConvertFromString(string type, string data)
		{
			// Type names are matched as whole strings in the Type.ToString form, such as
			// "System.Int32"; any other name falls through to the exception below.
			switch (type)
			{
				case "System.TimeSpan":
					// A TimeSpan is stored as a tick count, so "600000000" gives one minute.
					return new TimeSpan(long.Parse(data, CultureInfo.InvariantCulture));
				case "System.DateTime":
				case "MySql.Data.Types.MySqlDateTime":
					// Only this exact text maps to DateTime.MinValue; any other text is parsed.
					if (data == "0/0/0000 00:00:00")
					{
						return DateTime.MinValue;
					}
					// Text without an offset is read as UTC, and the result always has Kind Utc.
					return DateTime.Parse(data, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
				case "System.SByte":
					return sbyte.Parse(data, CultureInfo.InvariantCulture);
				case "System.Byte":
					return byte.Parse(data, CultureInfo.InvariantCulture);
				case "System.Int16":
					return short.Parse(data, CultureInfo.InvariantCulture);
				case "System.Int32":
					return int.Parse(data, CultureInfo.InvariantCulture);
				case "System.Int64":
					return long.Parse(data, CultureInfo.InvariantCulture);
				case "System.String":
					return data;
				case "System.Double":
					return double.Parse(data, CultureInfo.InvariantCulture);
				case "System.Decimal":
					return decimal.Parse(data, CultureInfo.InvariantCulture);
				// DBNull ignores data and always yields null.
				case "System.DBNull":
					return null;
				case "System.Boolean":
					return bool.Parse(data);
				case "System.UInt32":
					return uint.Parse(data, CultureInfo.InvariantCulture);
				case "System.UInt16":
					return ushort.Parse(data, CultureInfo.InvariantCulture);
				case "System.UInt64":
					return ulong.Parse(data, CultureInfo.InvariantCulture);
				case "System.Byte[]":
					// The bytes are the UTF-8 encoding of the text itself.
					return Encoding.UTF8.GetBytes(data);
			}

			throw new NotImplementedException("DataType not recognised.");
		}

		///<summary>
		/// Converts a t type into a string.
		///</summary>
		public static string ConvertToString(object obj)
		{
			string str = obj.GetType().ToString();
			switch (str)
			{
				case "System.DateTime":
					DateTime date = (DateTime)obj;
					// Local times are moved to UTC first, because the "s" pattern writes no offset
					// and ConvertFromString reads the text back as UTC; fractions of a second are
					// dropped.
					date = date.ToUniversalTime();
					return date.ToString("s", CultureInfo.InvariantCulture);
				case "System.TimeSpan":
					return ((TimeSpan)obj).Ticks.ToString(CultureInfo.InvariantCulture);
			}

			throw new NotImplementedException("DataType not recognised.");
		}

		public static MRowState RowStateFromString(string rowstate)
		{
			// The match is case-sensitive, so "added" throws.
			switch (rowstate)
			{
				case "Added":
					return MRowState.Added;
				case "Deleted":
					return MRowState.Deleted;
				case "Modified":
					return MRowState.Modified;
				case "Unchanged":
					return MRowState.Unchanged;
			}
			throw new NotImplementedException("Invalid row state: " + rowstate);
		}
	}
}
