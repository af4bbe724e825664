/*
 * Renders the message of events without an exception into MessageF, stripping HTML and wrapping it
 * at 77 characters. Continuation lines are indented past the timestamp, level and source columns.
 * An identical consecutive message becomes a counted "Same as above [n]." line. The last message
 * is forgotten on any exception event or a change of date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Serilog.Core;
using Serilog.Events;

namespace Pelberia.Logger
{
	internal sealed class MessageEnricher : ILogEventEnricher
	{
		internal const int MaxLineLength = 77;
		private const string _sameMessageAsAbove = "Same as above";
		private static readonly char[] _splitChars = { ' ', ',', ';' };

		/// <summary>
		/// The indent is 43 spaces: 12 for the timestamp, 7 for the level, 22 for the source, and 2
		/// for the ": " after the source.
		/// </summary>
		readonly string _space = new string(' ', TimestampEnricher.Length + LevelEnricher.Length + SourceEnricher.Length + 2);
		private string _prevMessageRaw;
		private int _sameMessageCounter;
		private DateTime _prevTimestampDate;

		public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
		{
			if (logEvent.Exception != null || _prevTimestampDate != logEvent.Timestamp.Date) _prevMessageRaw = null;
			_prevTimestampDate = logEvent.Timestamp.Date;
			if (logEvent.Exception != null) return;

			var message = logEvent.RenderMessage();
			if (string.IsNullOrWhiteSpace(message)) return;

			if (message == _prevMessageRaw) message = _sameMessageAsAbove + string.Format(" [{0}].", ++_sameMessageCounter);
			else
			{
				_prevMessageRaw = message;
				_sameMessageCounter = 0;
				message = message.RemoveHtml();
				message = SplitToLines(message, MaxLineLength, _space);
			}

			logEvent.AddOrUpdateProperty(propertyFactory.CreateProperty("MessageF", message));
		}

		private static IReadOnlyList<string> SplitToLines(string message, int maxLineLength)
		{
			var lastTextIdx = 0;
			var lines = new List<string>();

			while (lastTextIdx + maxLineLength < message.Length)
			{
				// Searches backward from the last allowed position for a space, comma or
				// semicolon; for max 5 and "aaa bbb ccc" this yields the lines "aaa", "bbb" and
				// "ccc". Without one, the next split character further on is used, and with none
				// the rest stays one long line. The split character itself is not kept.
				var firstSplitCharIdx = message.LastIndexOfAny(_splitChars, lastTextIdx + maxLineLength, maxLineLength);

				if (firstSplitCharIdx < 0)
				{
					firstSplitCharIdx = message.IndexOfAny(_splitChars, lastTextIdx);
				}

				if (firstSplitCharIdx < 0) break;

				var str = message.Substring(lastTextIdx, firstSplitCharIdx - lastTextIdx).Trim();
				if (str.Length > 0) lines.Add(str);
				lastTextIdx = firstSplitCharIdx + 1;
			}

			var ending = message.Substring(lastTextIdx).Trim();
			if (ending.Length > 0) lines.Add(ending);
			return lines;
		}

		/// <summary>
		/// Splits on existing newlines first, drops blank lines, wraps each line, then joins them
		/// with a newline plus the indent.
		/// </summary>
		internal static string SplitToLines(string message, int maxLineLength, string space)
			=> string.Join(Environment.NewLine + space, message.Trim().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries)
				.Where(line => !string.IsNullOrWhiteSpace(line))
				.SelectMany(line => SplitToLines(line, maxLineLength)));
	}
}
