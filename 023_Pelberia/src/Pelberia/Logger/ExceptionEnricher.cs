/*
 * Formats log events that carry an exception into one ExceptionF property. It holds a blank line,
 * the timestamp and level columns, a source-prefixed message wrapped at 99 characters, and a
 * filtered stack trace. Consecutive events with the same exception text and message collapse into
 * a counted "Same exception as above" line. A repeated details block is replaced by a marker
 * instead of being printed again. The remembered message, exception and details sit in instance
 * fields and are cleared by any event without an exception or by a change of date, so output
 * depends on the order events reach one instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Serilog.Core;
using Serilog.Events;

namespace Pelberia.Logger
{
	internal sealed class ExceptionEnricher : ILogEventEnricher
	{
		private const int MaxLineLength = 99;
		private const string _sameExceptionAsAbove = "Same exception as above";
		private const string _sameStackTraceAsAbove = " [Stack Trace Above]";
		private const string _endOfStackTrace = "--- End of stack trace from previous location ---";

		static readonly IReadOnlyCollection<string> _stackTraceLinesToInclude = new[] { "System.Reactive.Linq" };
		static readonly IReadOnlyCollection<string> _stackTraceLinesToIgnore = new[] { "System.Reactive.", "System.Net.Sockets", "System.Net.Http", "System.Threading.ExecutionContext", "System.Threading.Tasks.Task.", "Avalonia.Threading.", "IdentityModel.OidcClient.OidcClient", "Polly.", "Synergy.Client.Web.Transport." };
		/// <summary>
		/// Continuation lines are indented by 19 spaces, 12 for the timestamp plus 7 for the level,
		/// so wrapped text lines up under the message.
		/// </summary>
		readonly string _space = new string(' ', TimestampEnricher.Length + LevelEnricher.Length);
		string _prevMessageRaw, _prevExceptionFull, _prevDetailsRaw;
		int _sameExceptionCounter;
		DateTime _prevTimestampDate;

		public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
		{
			if (logEvent.Exception == null || _prevTimestampDate != logEvent.Timestamp.Date) _prevExceptionFull = _prevMessageRaw = _prevDetailsRaw = null;
			_prevTimestampDate = logEvent.Timestamp.Date;
			if (logEvent.Exception == null) return;

			var messageRaw = logEvent.RenderMessage();
			if (string.IsNullOrEmpty(messageRaw)) messageRaw = logEvent.Exception.Message;

			var exception = logEvent.Exception.ToString() ?? string.Empty;

			// The first repeat starts with a newline and ends with "[1]."; later repeats add no
			// newline and count on with "[2].", "[3].".
			if (exception == _prevExceptionFull && messageRaw == _prevMessageRaw) logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty("ExceptionF", (_sameExceptionCounter == 0 ? Environment.NewLine : string.Empty) + TimestampEnricher.Format(logEvent.Timestamp) + LevelEnricher.Format(logEvent.Level) + _sameExceptionAsAbove + string.Format(" [{0}].", ++_sameExceptionCounter)));
			else
			{
				_sameExceptionCounter = 0;

				string msg = messageRaw;
				string details = exception;

				// When the message is just the exception's own text, the short type name is put in
				// front. The "FullName: Message" head is cut from the ToString output so it is not
				// printed twice.
				if (msg == logEvent.Exception.Message)
				{
					msg = $"{logEvent.Exception.GetType().Name}: {logEvent.Exception.Message}";
					var ex = $"{logEvent.Exception.GetType().FullName}: {logEvent.Exception.Message}";
					details = exception.StartsWith(ex) ? exception.Substring(ex.Length) : exception;
				}

				string stackTrace;

				if (details == _prevDetailsRaw)
				{
					stackTrace = string.Empty;
					msg += _sameStackTraceAsAbove;
				}
				else
				{
					_prevDetailsRaw = details;
					stackTrace = CleanupStackTrace(details);
					if (!string.IsNullOrEmpty(stackTrace)) stackTrace = Environment.NewLine + Environment.NewLine + stackTrace;
				}

				var source = SourceEnricher.GetExceptionSource(logEvent);
				msg = source + msg.Replace(Environment.NewLine, " ").RemoveHtml();
				msg = MessageEnricher.SplitToLines(msg, MaxLineLength, _space);

				logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty("ExceptionF", Environment.NewLine + TimestampEnricher.Format(logEvent.Timestamp) + LevelEnricher.Format(logEvent.Level) + msg + stackTrace));
				_prevExceptionFull = exception;
				_prevMessageRaw = messageRaw;
			}
		}

		/// <summary>
		/// Keeps every line except stack frames that start with "at " plus an ignored namespace.
		/// Frames under System.Reactive.Linq are kept even though System.Reactive. is ignored.
		/// Blank lines and one trailing end-of-stack marker are removed.
		/// </summary>
		static string CleanupStackTrace(string exceptionDetails)
		{
			if (exceptionDetails == null) exceptionDetails = string.Empty;
			exceptionDetails = exceptionDetails.RemoveHtml().TrimEnd();

			var result = string.Join(Environment.NewLine, exceptionDetails.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries)
				.Where(line => _stackTraceLinesToInclude.Any(ns => line.TrimStart().StartsWith("at " + ns)) || _stackTraceLinesToIgnore.All(ns => !line.TrimStart().StartsWith("at " + ns))))
				.TrimEnd();

			if (result.EndsWith(_endOfStackTrace)) result = result.Substring(0, result.Length - _endOfStackTrace.Length).TrimEnd();
			return result;
		}
	}
}
