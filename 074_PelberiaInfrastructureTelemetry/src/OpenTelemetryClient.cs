/*
 * The process-wide telemetry entry point. Instance returns a test override if one was set in the
 * current async flow, otherwise a shared singleton. Initialize stores the logger factory and
 * resend service, creates three loggers and starts the session clock. LogAppStart writes one
 * app.start entry per initialization. StopAndFlush logs app.stop with the session duration,
 * disposes the resend service, disposes the logger factory under a time limit so pending records
 * can export, and clears the loggers. Initialize must run again before any further logging.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Infrastructure.Telemetry;

public sealed class OpenTelemetryClient : IOpenTelemetryClient
{
	/// <summary>
	/// AsyncLocal keeps a test override inside the async flow that set it, so parallel tests do not
	/// see each other's instances.
	/// </summary>
	private static readonly AsyncLocal<IOpenTelemetryClient?> _asyncLocalInstance = new();
	private static readonly IOpenTelemetryClient _instance = new OpenTelemetryClient();
	private int _shutdownFlushTimeoutMilliseconds = 2_000;
	private ILoggerFactory? _loggerFactory;
	private IHttpLocalStorageResendService? _localStorageResiliency;
	private DateTime? _sessionStartedUtc;
	private bool _appStartLogged;

	public string? ServiceName { get; private set; }
	public ILogger? Logger { get; private set; }
	public ILogger? SystemLogger { get; private set; }
	public ILogger? AnalyticsLogger { get; private set; }

	public static IOpenTelemetryClient Instance => _asyncLocalInstance.Value ?? _instance;

	public static void SetTestingInstance(IOpenTelemetryClient instance) => _asyncLocalInstance.Value = instance;

	public void Initialize(
		ILoggerFactory loggerFactory,
		IHttpLocalStorageResendService localStorageResiliency,
		string telemetryName,
		string? telemetryVersion = null,
		int shutdownFlushTimeoutMilliseconds = 2_000)
	{
		ArgumentNullException.ThrowIfNull(telemetryName);

		_loggerFactory = loggerFactory;
		_localStorageResiliency = localStorageResiliency;
		_shutdownFlushTimeoutMilliseconds = shutdownFlushTimeoutMilliseconds;
		_sessionStartedUtc = DateTime.UtcNow;
		// Re-initializing lets app.start be logged again.
		_appStartLogged = false;
		ServiceName = telemetryName;
		Logger = loggerFactory.CreateLogger(telemetryName);
		SystemLogger = loggerFactory.CreateLogger("app.system");
		AnalyticsLogger = loggerFactory.CreateLogger("app.analytics");
	}

	public void LogAppStart()
	{
		// Called before Initialize, this does nothing and leaves the flag false, so a later call
		// still logs app.start.
		if (_appStartLogged || AnalyticsLogger == null)
		{
			return;
		}

		LogAppLifecycle("app.start", durationMs: 0);
		_appStartLogged = true;
	}

	public void StopAndFlush()
	{
		LogAppStop();
		// Disposing the resend service before the flush stops its timer.
		_localStorageResiliency?.Dispose();
		_localStorageResiliency = null;
		var timeoutMs = _shutdownFlushTimeoutMilliseconds;
		FlushProviders(timeoutMs);
		DisposeProviders();
	}

	private void LogAppStop()
	{
		if (!_sessionStartedUtc.HasValue || AnalyticsLogger == null)
		{
			return;
		}

		// A session started 90 seconds earlier gives 90000 ms. Clearing the start time afterwards
		// stops a second StopAndFlush from logging app.stop again.
		var durationMs = (DateTime.UtcNow - _sessionStartedUtc.Value).TotalMilliseconds;
		LogAppLifecycle("app.stop", durationMs);
		_sessionStartedUtc = null;
	}

	private void LogAppLifecycle(string activityName, double durationMs)
	{
		var lifecycleTags = TelemetryContextTagBuilder.BuildSystemLifecycleLogTags(durationMs);
		LogExtensions.WriteAnalyticsLog(
			AnalyticsLogger!,
			LogLevel.Information,
			activityName,
			lifecycleTags);
		var mergedRoutingAndContext = TelemetryContextTagBuilder.MergeAnalyticsContextTags(lifecycleTags);
		TelemetryDebugRecorder.RecordUserActivity(activityName, mergedRoutingAndContext);
	}

	private void FlushProviders(int flushTimeoutMs)
	{
		var loggerFactory = _loggerFactory;
		// The field is cleared first, so a repeated call finds null and skips disposal.
		_loggerFactory = null;

		DisposeLoggerFactory(loggerFactory, flushTimeoutMs);
	}

	private static void DisposeLoggerFactory(ILoggerFactory? loggerFactory, int timeoutMilliseconds)
	{
		if (loggerFactory == null)
		{
			return;
		}

		// Disposal runs on a worker thread. If it takes longer than the timeout, a warning is
		// logged and shutdown continues while disposal carries on in the background.
		var disposeTask = Task.Run(() => loggerFactory!.Dispose());
		if (!disposeTask.Wait(timeoutMilliseconds))
		{
			Serilog.Log.Warning(
				"OpenTelemetry logger factory dispose timed out after {TimeoutMs} ms.",
				timeoutMilliseconds);
		}
	}

	private void DisposeProviders()
	{
		Logger = null;
		SystemLogger = null;
		AnalyticsLogger = null;
		ServiceName = null;
		_appStartLogged = false;
		// The shared context providers are reset along with the loggers.
		TelemetryContextProviders.Clear();
	}
}
