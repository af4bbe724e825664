/*
 * A settings bag for telemetry setup: resource identity, the logs endpoint, local storage, the
 * replay base URI, a token delegate, context providers, an optional extra log processor and timing
 * values. Defaults are the real file system, a 20 s batch delay, a 2 s shutdown flush limit and
 * telemetry version "1.0".
 */
using OpenTelemetry;
using OpenTelemetry.Logs;
using System;

namespace Pelberia.Infrastructure.Telemetry;

public sealed class OpenTelemetryOptions
{
	public string? ServiceName { get; set; }
	public string? ServiceNamespace { get; set; }
	public string? DeploymentEnvironment { get; set; }

	/// <summary>Distinguishes multiple instances of the same <see cref="ServiceName"/>.</summary>
	public string? ServiceInstanceId { get; set; }

	public Uri? LogsEndpoint { get; set; }
	public string? LocalStoragePath { get; set; }
	public ITelemetryFileSystem FileSystem { get; set; } = new TelemetryFileSystem();
	public string? TelemetryBaseUri { get; set; }
	/// <summary>
	/// Same shape as the token delegate that BearerTokenDelegatingHandler calls once per request.
	/// </summary>
	public Func<string>? AccessTokenProvider { get; set; }
	public IAppContextProvider? AppContextProvider { get; set; }
	public IUserContextProvider? UserContextProvider { get; set; }
	public IViewContextProvider? ViewContextProvider { get; set; }
	public bool DisableOtlpExport { get; set; }
	public BaseProcessor<LogRecord>? AdditionalLogProcessor { get; set; }
	/// <summary>
	/// Values are in milliseconds, so 20_000 is 20 seconds.
	/// </summary>
	public int BatchDelayMilliseconds { get; set; } = 20_000;
	public int ShutdownFlushTimeoutMilliseconds { get; set; } = 2_000;
	public string TelemetryVersion { get; set; } = "1.0";
}
