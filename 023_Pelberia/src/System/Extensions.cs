/*
 * Connects the five enrichers to a daily rolling file whose template joins their formatted
 * properties. The Log extension methods name the calling class, move an exception out of the
 * arguments, and push Area, Source and Caller into the log context. They then write to the global
 * Serilog logger, and the enrichers read those properties back through TryGetString. RemoveHtml
 * trims embedded HTML documents from text.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using Serilog;
using Serilog.Context;
using Serilog.Events;
using Pelberia.Logger;

namespace System
{
	public static partial class Extensions
	{
		/// <summary>
		/// Returns null when the property is missing; a present property must be a ScalarValue
		/// holding a string, or the casts throw.
		/// </summary>
		internal static string TryGetString(this LogEvent evt, string property) => evt.Properties.TryGetValue(property, out var v) ? (string)((ScalarValue)v).Value : null;


		#region RollingFileSerilog

		/// <summary>
		/// Enrichers attached to this sub-logger affect only its file sink. Each call makes new
		/// instances, so their remembered state belongs to this sink. Files are named by date
		/// inside folder.
		/// </summary>
		public static Serilog.LoggerConfiguration RollingFile(this Serilog.LoggerConfiguration config, string folder, Func<string> appInfo, string additionalOutputTemplate = "")
		=> config.WriteTo.Logger(lc => lc
				.Enrich.With(new TimestampEnricher(new Lazy<string>(appInfo)))
				.Enrich.With(new LevelEnricher())
				.Enrich.With(new SourceEnricher())
				.Enrich.With(new MessageEnricher())
				.Enrich.With(new ExceptionEnricher())
				.WriteTo.RollingFile(System.IO.Path.Combine(folder, "{Date}.log"), outputTemplate: "{TimestampF}{LevelF}{SourceF}{MessageF}{ExceptionF}{NewLine}" + additionalOutputTemplate)
				);

		#endregion RollingFileSerilog


		#region WriteExtensions

		/// <summary>
		/// Writes made through Log run one at a time, so the stateful enrichers handle those events
		/// one at a time.
		/// </summary>
		static readonly object _lockObject = new object();

		/// <summary>
		/// A null source yields no Source, and a Type uses its LogAbbr label or its name. Any other
		/// object uses its ToString, unless that equals the type's full name, in which case it
		/// falls back to the label or name.
		/// </summary>
		public static void Log(this object source, string area, LogEventLevel level, Exception error, string message, object[] args = null, [CallerMemberName] string caller = null)
		{
			string className = null;

			if (source == null)
			{
				className = null;
			}
			else
			{
				Type t;

				if (source is Type t1) t = t1;
				else
				{
					t = source.GetType();
					className = source.ToString();
					if (className == t.FullName) className = null;
				}

				if (string.IsNullOrEmpty(className)) className = LogAbbrAttribute.GetAbbr(t) ?? t.Name;
			}

			if (args != null)
			{
				var exceptions = args.OfType<Exception>().ToArray();

				if (exceptions.Any())
				{
					// With one exception argument and a "{Exception}" placeholder, such as message
					// "Failed {Exception}" and args [ex], the call logs ex as the error with
					// message "Failed" and no arguments.
					if (exceptions.Length == 1 && (error == null || exceptions[0] == error) && message != null && message.Contains("{Exception}"))
					{
						error = exceptions[0];
						message = message.Replace("{Exception}", string.Empty).Trim();
						args = args.Where(a => !(a is Exception)).ToArray();
					}
				}
			}

			// An empty message takes the exception's text, which lets ExceptionEnricher recognize
			// it and print the type name instead.
			if (string.IsNullOrEmpty(message) && error != null) message = error.Message;

			// The pushed properties are removed again once the write returns.
			lock (_lockObject)
				using (LogContext.PushProperty("Area", area))
				using (LogContext.PushProperty("Source", className))
				using (LogContext.PushProperty("Caller", caller))
					Serilog.Log.Logger.Write(level, error, message, args);
		}

		/// <summary>
		/// The overloads below only fix the level and forward. The Verbose, Debug, Warning, Error
		/// and Fatal overloads that take an exception let message default to null.
		/// </summary>
		public static void Log(this object source, string area, LogEventLevel level, string message, object[] args = null, [CallerMemberName] string caller = null)
			=> source.Log(area, level, null, message, args, caller);

		public static void LogVerbose(this object source, string area, string message, object[] args = null, [CallerMemberName] string caller = null)
			=> source.Log(area, LogEventLevel.Verbose, null, message, args, caller);

		public static void LogVerbose(this object source, string area, Exception error, string message = null, object[] args = null, [CallerMemberName] string caller = null)
			=> source.Log(area, LogEventLevel.Verbose, error, message, args, caller);

		public static void LogDebug(this object source, string area, string message, object[] args = null, [CallerMemberName] string caller = null)
			=> source.Log(area, LogEventLevel.Debug, null, message, args, caller);

		public static void LogDebug(this object source, string area, Exception error, string message = null, object[] args = null, [CallerMemberName] string caller = null)
			=> source.Log(area, LogEventLevel.Debug, error, message, args, caller);

		public static void LogInformation(this object source, string area, string message, object[] args = null, [CallerMemberName] string caller = null)
			=> source.Log(area, LogEventLevel.Information, null, message, args, caller);

		public static void LogInformation(this object source, string area, Exception error, string message, object[] args = null, [CallerMemberName] string caller = null)
			=> source.Log(area, LogEventLevel.Information, error, message, args, caller);

		public static void LogWarning(this object source, string area, string message, object[] args = null, [CallerMemberName] string caller = null)
			=> source.Log(area, LogEventLevel.Warning, null, message, args, caller);

		public static void LogWarning(this object source, string area, Exception error, string message = null, object[] args = null, [CallerMemberName] string caller = null)
			=> source.Log(area, LogEventLevel.Warning, error, message, args, caller);

		public static void LogError(this object source, string area, string message, object[] args = null, [CallerMemberName] string caller = null)
			=> source.Log(area, LogEventLevel.Error, null, message, args, caller);

		public static void LogError(this object source, string area, Exception error, string message = null, object[] args = null, [CallerMemberName] string caller = null)
			=> source.Log(area, LogEventLevel.Error, error, message, args, caller);

		public static void LogFatal(this object source, string area, string message, object[] args = null, [CallerMemberName] string caller = null)
			=> source.Log(area, LogEventLevel.Fatal, null, message, args, caller);

		public static void LogFatal(this object source, string area, Exception error, string message = null, object[] args = null, [CallerMemberName] string caller = null)
			=> source.Log(area, LogEventLevel.Fatal, error, message, args, caller);

		#endregion WriteExtensions


		#region Misc

		/// <summary>
		/// Keeps the text before the first "&lt;html&gt;" and, if a "&lt;/html&gt;" follows, the
		/// text after the last one, joined by a space: "a&lt;html&gt;x&lt;/html&gt;b" gives "a b".
		/// Without a closing tag, everything from "&lt;html&gt;" on is dropped.
		/// </summary>
		internal static string RemoveHtml(this string value)
		{
			var idx = value.IndexOf("<html>");
			if (idx < 0) return value;

			var rnt = value.Substring(0, idx);
			var ied = value.LastIndexOf("</html>");

			if (ied >= 0)
			{
				// Skips past the seven characters of "</html>".
				ied += 7;
				rnt += " " + value.Substring(ied, value.Length - ied);
			}

			return rnt;
		}

		#endregion Misc
	}
}
