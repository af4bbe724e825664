/*
 * Clears LogRecord.SeverityText through reflection, leaving only the numeric severity on the
 * record. The property is looked up once, when the type is loaded.
 */
using OpenTelemetry.Logs;
using System.Reflection;

namespace Pelberia.Infrastructure.Telemetry;

/// <summary>
/// OTLP sends <see cref="LogRecord.SeverityText"/> separately from <see cref="LogRecord.Severity"/>.
/// </summary>
internal static class LogRecordSeverityNormalization
{
	private static readonly PropertyInfo? SeverityTextProperty = typeof(LogRecord).GetProperty(
		"SeverityText",
		BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

	public static void OmitSeverityText(LogRecord? logRecord)
	{
		// If the property is not found or has no setter, the call does nothing.
		if (logRecord is null || SeverityTextProperty?.SetMethod is null)
		{
			return;
		}

		SeverityTextProperty.SetValue(logRecord, null);
	}
}
