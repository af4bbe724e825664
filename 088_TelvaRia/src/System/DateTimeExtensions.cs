/*
 * Extension helpers that map DateTime.MinValue to and from null, and format dates, times and time
 * spans as invariant-culture strings for queries and display.
 */
namespace System
{
	internal static class DateTimeExtensions
	{
		public static DateTime? ToNullable(this DateTime dt)
		{
			return dt == DateTime.MinValue ? null : dt;
		}

		public static DateTime ToDateTime(this DateTime? dt)
		{
			return (dt.HasValue) ? dt.Value : DateTime.MinValue;
		}

		public static string ToDateStringISO8610(this DateTime? datetime)
		{
			return datetime.HasValue ? datetime.Value.ToDateStringISO8610() : "";
		}

		public static string ToDateStringISO8610(this  DateTime datetime)
		{
			return datetime.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
		}

		public static string ToDateTimeStringISO8610(this DateTime? datetime)
		{
			return datetime.HasValue ? datetime.Value.ToDateTimeStringISO8610() : "";
		}

		public static string ToDateTimeStringISO8610(this DateTime datetime)
		{
			// A UTC value gets a literal +00:00 offset, while local and unspecified values are
			// written with no offset at all.
			return datetime.Kind == DateTimeKind.Utc ? datetime.ToString("yyyy-MM-ddTHH:mm:ss'+00:00'", System.Globalization.CultureInfo.InvariantCulture) : datetime.ToString("yyyy-MM-ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
		}

		public static string ToStringForUI(this TimeSpan? ts)
		{
			if (!ts.HasValue)
			{
				return "";
			}

			var str = "";

			// The sign is read from the text form, and Days, Hours and Minutes are each taken as
			// absolute values. For example, minus 1 day, 2 hours and 5 minutes gives -1d, a new
			// line, then 02:05. Minus 30 seconds gives -00:00.
			var negative = ts.Value.ToString().StartsWith("-");
			var days = Math.Abs(ts.Value.Days);

            if (days > 0)
            {
                str += days + "d" + Environment.NewLine;
            }

            str += Math.Abs(ts.Value.Hours).ToString("00") + ":" + Math.Abs(ts.Value.Minutes).ToString("00");

            if (negative)
            {
                str = str.Insert(0, "-");
            }

            return str;
        }
	}
}
