/*
 * Fills TimestampF for events without an exception. The first event of a new date gets a header
 * line with the date, offset and app info, then the full time. Later events print the full
 * HH:mm:ss.fff when the second changes, after an exception, or after nine milliseconds-only lines.
 * Otherwise they print only ".fff", padded to the same 12 characters. Exception events only set a
 * flag so the next line starts on a fresh line.
 */
using System;
using Serilog.Core;
using Serilog.Events;

namespace Pelberia.Logger
{
	internal sealed class TimestampEnricher : ILogEventEnricher
	{
		internal const int Length = 12;

		const int MaxMsOnly = 8;
		static readonly string Space = string.Empty;
		static readonly string Separator = new string('-', 5);
		readonly Lazy<string> _appInfo;
		DateTimeOffset _prevTimestamp;
		bool _prevException;
		int _msCount;

		/// <summary>
		/// The info is computed only when the first day header is written.
		/// </summary>
		internal TimestampEnricher(Lazy<string> appInfo) => _appInfo = appInfo;

		internal static string Format(DateTimeOffset timestamp) => timestamp.ToString("HH:mm:ss.fff");

		public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
		{
			if (logEvent.Exception != null)
			{
				_prevException = true;
				return;
			}

			string timestamp = string.Empty;

			if (_prevTimestamp.Date != logEvent.Timestamp.Date)
			{
				timestamp = string.Format("{0}{1}{2} {3}, {4} {2}{0}{0}{5}", Environment.NewLine, Space, Separator, logEvent.Timestamp.ToString("dddd, MMMM dd zzz").ToUpper(), _appInfo.Value, Format(logEvent.Timestamp));
				_msCount = 0;
			}
			else if (_prevException || _msCount > MaxMsOnly || _prevTimestamp.Hour != logEvent.Timestamp.Hour || _prevTimestamp.Minute != logEvent.Timestamp.Minute || _prevTimestamp.Second != logEvent.Timestamp.Second)
			{
				_msCount = 0;
				timestamp = Format(logEvent.Timestamp);
			}
			else
			{
				timestamp = logEvent.Timestamp.ToString("        .fff");
				_msCount++;
			}

			if (_prevException) timestamp = Environment.NewLine + timestamp;
			logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty("TimestampF", timestamp));
			_prevTimestamp = logEvent.Timestamp;
			_prevException = false;
		}
	}
}
