/*
 * Writes LevelF for events without an exception as a bracketed three-letter code;
 * ExceptionEnricher calls Format to build its own level column.
 */
using Serilog.Core;
using Serilog.Events;

namespace Pelberia.Logger
{
	internal sealed class LevelEnricher : ILogEventEnricher
	{
		/// <summary>
		/// This is the width of " [XXX] " for the six known levels; an undefined level prints its
		/// enum name and is wider.
		/// </summary>
		internal const int Length = 7;

		public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
		{
			if (logEvent.Exception != null) return;
			logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty("LevelF", Format(logEvent.Level)));
		}

		internal static string Format(LogEventLevel level)
		{
			string lev;

			switch (level)
			{
				case LogEventLevel.Verbose: lev = "VRB"; break;
				case LogEventLevel.Debug: lev = "DBG"; break;
				case LogEventLevel.Information: lev = "INF"; break;
				case LogEventLevel.Warning: lev = "WRN"; break;
				case LogEventLevel.Error: lev = "ERR"; break;
				case LogEventLevel.Fatal: lev = "FTL"; break;
				default: lev = level.ToString(); break;
				}

			return " [" + lev + "] ";
		}
	}
}
