/*
 * Fills SourceF for events without an exception with a 22-character column. The text comes from
 * the Source property, else Area, else "Program", is humanized to title case and is followed by ":
 * ". While the source stays the same, lines show a blank "+ " placeholder instead, and the full
 * name comes back after eight placeholders. GetExceptionSource builds the "Source.Caller: " prefix
 * that ExceptionEnricher puts before its message.
 */
using System;
using Humanizer;
using Serilog.Core;
using Serilog.Events;

namespace Pelberia.Logger
{
	internal sealed class SourceEnricher : ILogEventEnricher
	{
		internal const int Length = 22;

		private const int MaxSameSourceSkips = 8;
		private const string Separator = "..";
		/// <summary>
		/// This is 10: ten leading characters, "..", and ten trailing ones fill exactly 22.
		/// </summary>
		private static readonly int AbbrLength = (Length - Separator.Length) / 2;
		internal static readonly string Space = new string(' ', Length) + "+ ";

		private string _prevSourceRaw, _prevSourceF;
		private int _prevSameSourceSkips;
		private DateTime _prevTimestampDate;

		public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
		{
			if (logEvent.Exception != null || _prevTimestampDate != logEvent.Timestamp.Date) _prevSourceRaw = _prevSourceF = null;
			_prevTimestampDate = logEvent.Timestamp.Date;
			if (logEvent.Exception != null) return;

			var sourceRaw = logEvent.TryGetString("Source") ?? logEvent.TryGetString("Area");
			if (string.IsNullOrWhiteSpace(sourceRaw)) sourceRaw = "Program";

			string source;

			// After a full name, eight repeats print placeholders (skips 1 to 8). The ninth repeat
			// finds 8, prints the stored full name and resets the count.
			if (_prevSourceRaw == sourceRaw)
			{
				if (_prevSameSourceSkips < MaxSameSourceSkips)
				{
					source = Space;
					_prevSameSourceSkips++;
				}
				else
				{
					source = _prevSourceF;
					_prevSameSourceSkips = 0;
				}
			}
			else
			{
				source = sourceRaw.Humanize(Humanizer.LetterCasing.Title);

				// If humanizing made the name too long, the raw name is used when it fits;
				// otherwise a 30-character name is cut to its first and last ten characters.
				if (source.Length > Length)
				{
					if (sourceRaw.Length <= Length) source = sourceRaw;
					else source = sourceRaw.Substring(0, AbbrLength) + Separator + sourceRaw.Substring(sourceRaw.Length - AbbrLength);
				}

				if (source.Length < Length) source = source.PadRight(Length);
				source += ": ";

				_prevSameSourceSkips = 0;
			}

			logEvent.AddOrUpdateProperty(propertyFactory.CreateProperty("SourceF", source));
			_prevSourceRaw = sourceRaw;
			if (_prevSameSourceSkips == 0) _prevSourceF = source;
		}

		internal static string GetExceptionSource(LogEvent logEvent)
		{
			if (logEvent.Exception == null) return string.Empty;

			var source = logEvent.TryGetString("Source");
			var caller = logEvent.TryGetString("Caller");

			if (string.IsNullOrEmpty(source))
			{
				if (string.IsNullOrEmpty(caller)) return string.Empty;
				source = "?";
			}

			if (!string.IsNullOrEmpty(caller)) source = source + "." + caller;

			return source + ": ";
		}
	}
}
