/*
 * An OpenTelemetry log processor. When each record ends, it clears the record's severity text and
 * adds context tags from whichever optional providers were supplied, then passes the record to the
 * base processor. Each step is wrapped so a failure is logged through Serilog instead of being
 * thrown into the logging pipeline.
 */
using System;
using OpenTelemetry;
using OpenTelemetry.Logs;

namespace Pelberia.Infrastructure.Telemetry;

public sealed class LogRecordEnricher(
	IAppContextProvider? appContextProvider = null,
	IUserContextProvider? userContextProvider = null,
	IViewContextProvider? viewContextProvider = null)
	: BaseProcessor<LogRecord>
{
	public override void OnEnd(LogRecord? logRecord)
	{
		if (logRecord is not null)
		{
			LogRecordSeverityNormalization.OmitSeverityText(logRecord);
			TryWithLog(() => TelemetryContextTagBuilder.EnrichLogRecord(
				logRecord,
				appContextProvider,
				userContextProvider,
				viewContextProvider), $"Failed to enrich log record {logRecord.CategoryName}");
		}

		// This runs even for a null record and even after enrichment failed, so the record still
		// moves on.
		TryWithLog(() => base.OnEnd(logRecord!), $"Failed to call base.OnEnd() for log record {logRecord?.CategoryName}");
	}

	private static void TryWithLog(Action action, string context)
	{
		try
		{
			action();
		}
		catch (Exception e)
		{
			Serilog.Log.Error(e, "Critical problem in LogRecordEnricher, message: {Message}", context);
		}
	}
}
