/*
 * Builds the telemetry pipeline: an on-disk resend service, a logger factory exporting OTLP logs,
 * a tracer provider whose only processor is ContextEnrichProcessor, and a meter provider exporting
 * OTLP metrics. Call order matters because each result feeds the next: the resend service goes
 * into the logger and meter setups, and the logger factory goes into the tracer setup. Logs and
 * metrics are sent as HTTP/protobuf to endpoints built from the AppConfig.WebApiUrl template,
 * through an HTTP client chain that includes the resend service. No trace exporter is added, so
 * finished activities leave only through the processor's logs and metrics.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Extensions.Logging;
using OpenTelemetry;
using OpenTelemetry.Exporter;
using OpenTelemetry.Logs;
using OpenTelemetry.Metrics;
using OpenTelemetry.Resources;
using OpenTelemetry.Trace;
using Pelberia.Client.Telemetry;
using Pelberia.Client.Telemetry.Ext;
using Pelberia.Data;
using Pelberia.Editor.Services.Interfaces;
using Constants = Pelberia.Editor.Model.Constants;
using Version = System.Version;

namespace Pelberia.Editor.Avalonia;

public static class OpenTelemetryHelper
{
    /// <summary>
    /// Generated once per process and used both as the resource's service instance id and as the
    /// processor's session id, so the two always match.
    /// </summary>
    private static readonly string ServiceInstanceId = Guid.NewGuid().ToString();
    public static IUserContext UserContext { get; set; }

    public static IHttpLocalStorageResendService SetupLocalStorageResiliency(string basePath, Pelberia.Client.IFileSystemHelper fileSystemHelper)
    {
        // The endpoint is the template with {0} filled by "telemetry" and no version or type
        // suffix; the service is started before it is returned.
        var localStorageProvider = new HttpLocalStorageProvider(basePath, GetUriFor("telemetry"), fileSystemHelper);

        var localStorageResendService = new HttpLocalStorageResendService(localStorageProvider);
        localStorageResendService.Start();

        return localStorageResendService;
    }

    public static ILoggerFactory SetupLoggingProvider(IHttpLocalStorageResendService httpLocalStorageResendService, IApplication application)
    {
        var resourceBuilder = CreateResourceBuilder(application);

        return LoggerFactory.Create(builder => builder.AddOpenTelemetry(options =>
        {
            options.SetResourceBuilder(resourceBuilder);

            // include message formatting in the log entire log message
            options.IncludeFormattedMessage = true;
            // Lets the attribute list that ContextEnrichProcessor passes as log state become
            // attributes on the exported log record.
            options.ParseStateValues = true;

            // open telemetry logs exporter
            options.AddOtlpExporter((exporterOptions, processorOptions) =>
            {
                exporterOptions.Endpoint = GetTelemetryV1UriFor("logs");
                exporterOptions.Protocol = OtlpExportProtocol.HttpProtobuf;
                // Each client chains HttpClientHandler inside AuthorizationHeaderHandler inside
                // HttpLocalStorageRetryHandler, with the timeout copied from the exporter options.
                exporterOptions.HttpClientFactory = () => new HttpClient(new HttpLocalStorageRetryHandler(new AuthorizationHeaderHandler(new HttpClientHandler()), httpLocalStorageResendService)) { Timeout = TimeSpan.FromMilliseconds(exporterOptions.TimeoutMilliseconds) };

                processorOptions.ExportProcessorType = ExportProcessorType.Batch;
                // Batched log records are exported every 60 seconds.
                processorOptions.BatchExportProcessorOptions.ScheduledDelayMilliseconds = 60_000;
            });
        }));
    }

    public static TracerProvider SetupTracingProvider(ILoggerFactory loggerFactory, IApplication application)
    {
        // Only activities from the Analytics source reach the processor.
        return Sdk.CreateTracerProviderBuilder()
            .AddSource(Pelberia.Client.Telemetry.Ext.Keys.Scopes.Analytics)
            .SetResourceBuilder(CreateResourceBuilder(application))
            .AddProcessor(new ContextEnrichProcessor(loggerFactory.CreateLogger(Pelberia.Client.Telemetry.Ext.Keys.Scopes.Analytics), loggerFactory.CreateLogger(Pelberia.Client.Telemetry.Ext.Keys.Scopes.Observability), ServiceInstanceId))
            .Build();
    }

    public static MeterProvider SetupMeterProvider(IHttpLocalStorageResendService httpLocalStorageResendService, IApplication application)
    {
        // Turns the runtime Meter support switch on before the provider is built.
        AppContext.SetSwitch("System.Diagnostics.Metrics.Meter.IsSupported", true);

        return Sdk.CreateMeterProviderBuilder()
            .AddMeter(Pelberia.Client.Telemetry.Ext.Keys.Scopes.Observability)
            .SetResourceBuilder(CreateResourceBuilder(application))
            .AddOtlpExporter((exporterOptions, readerOptions) =>
            {
                exporterOptions.Endpoint = GetTelemetryV1UriFor("metrics");
                exporterOptions.Protocol = OtlpExportProtocol.HttpProtobuf;
                exporterOptions.ExportProcessorType = ExportProcessorType.Batch;
                exporterOptions.BatchExportProcessorOptions.ScheduledDelayMilliseconds = 60_000;
                exporterOptions.HttpClientFactory = () => new HttpClient(new HttpLocalStorageRetryHandler(new AuthorizationHeaderHandler(new HttpClientHandler()), httpLocalStorageResendService)) { Timeout = TimeSpan.FromMilliseconds(exporterOptions.TimeoutMilliseconds) };

                // Delta temporality makes each 60-second export carry only the counts since the
                // previous export.
                readerOptions.TemporalityPreference = MetricReaderTemporalityPreference.Delta;
                readerOptions.PeriodicExportingMetricReaderOptions.ExportIntervalMilliseconds = 60_000;
            })
            .Build();
    }
    internal static string GetAppBusinessVersion()
    {
        var version = Constants.Application.AppVersion;
        var formattedVersion = $"{version.Major}.{version.Minor}.{version.Build}";
        return formattedVersion;
    }

    private static ResourceBuilder? CreateResourceBuilder(IApplication application)
    {
        // Automatic instance id generation is off so the fixed ServiceInstanceId is used; a null
        // SystemInfo or null field becomes "unknown".
        return ResourceBuilder.CreateDefault()
            .AddService(Keys.Resources.ServiceName, Keys.Resources.ServiceNamespace, GetAppBusinessVersion(), false, ServiceInstanceId)
            .AddAttributes([
                new KeyValuePair<string, object>(Keys.Resources.DeploymentEnvironmentName, GetEnvironment()),
                new KeyValuePair<string, object>(Keys.Properties.HostArch, GetHostArchitecture()),
                new KeyValuePair<string, object>(Keys.Properties.HostId, application.SystemInfo?.MachineId ?? "unknown"),
                new KeyValuePair<string, object>(Keys.Properties.OsDescription, application.SystemInfo?.OperatingSystem ?? "unknown"),
                new KeyValuePair<string, object>(Keys.Properties.OsType, GetOsType())
            ]);

    }

    private static string GetEnvironment()
    {
        var environment = ConfigurationManager.AppSettings["AppConfig.Environment"];
        // A missing or empty setting means "production"; otherwise the value is lowercased.
        return !string.IsNullOrEmpty(environment) ? environment.ToLowerInvariant() : "production";
    }

    private static string GetHostArchitecture()
    {
        // Common architectures map to fixed names; any other value falls back to its lowercased
        // enum name.
        return RuntimeInformation.OSArchitecture switch
        {
            Architecture.X64 => "amd64",
            Architecture.X86 => "x86",
            Architecture.Arm64 => "arm64",
            Architecture.Arm => "arm32",
            _ => RuntimeInformation.OSArchitecture.ToString().ToLowerInvariant()
        };
    }

    private static string GetOsType()
    {
        // Checked in order; macOS is reported as "darwin" and any other platform as "unknown".
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            return "windows";

        if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            return "darwin";

        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            return "linux";

        return "unknown";
    }

    /// <summary>
    /// Should be of form: <c>https://server.example/WebApi/{0}/api/v4</c>
    /// </summary>
    private static string GetBaseUri() => ConfigurationManager.AppSettings["AppConfig.WebApiUrl"];

    private static string GetUriFor(string service) => string.Format(GetBaseUri(), service);

    /// <summary>
    /// Fills {0} with the service and appends "/{version}/{type}"; for example
    /// GetTelemetryV1UriFor("logs") gives the template with telemetry in place, followed by
    /// "/v1/logs".
    /// </summary>
    private static Uri GetUriFor(string service, string versionId, string type) => new Uri(string.Format(GetBaseUri() + "/{1}/{2}", service, versionId, type));
    private static Uri GetTelemetryV1UriFor(string type) => GetUriFor("telemetry", "v1", type);

}
