/*
 * Contract for a telemetry client that exposes a service name and three loggers. Initialize takes
 * a logger factory, a resend service for failed requests and a shutdown flush timeout that
 * defaults to 2000 ms.
 */
#nullable enable

using Microsoft.Extensions.Logging;

namespace Pelberia.Infrastructure.Telemetry;

/// <summary>
/// OpenTelemetry client that provides the application's telemetry loggers.
/// </summary>
public interface IOpenTelemetryClient
{
	string ServiceName { get; }

	ILogger Logger { get; }

	ILogger SystemLogger { get; }

	ILogger AnalyticsLogger { get; }

	void Initialize(
		ILoggerFactory loggerFactory,
		IHttpLocalStorageResendService localStorageResiliency,
		string telemetryName,
		string? telemetryVersion = null,
		int shutdownFlushTimeoutMilliseconds = 2000);

	void LogAppStart();

	void StopAndFlush();
}
