/*
 * Sets up OpenTelemetry logging so that failed sends can fall back to local storage. Initialize
 * first publishes the context providers. It then starts a resend service over a file-backed store
 * and builds a logger factory whose OTLP exporter sends through an HTTP client routed via that
 * service. Finally it hands the factory and service to the client singleton. The resend service
 * must exist before the logger factory is built, because the exporter's client factory captures
 * it.
 */
using Microsoft.Extensions.Logging;
using OpenTelemetry;
using OpenTelemetry.Exporter;
using OpenTelemetry.Logs;
using OpenTelemetry.Metrics;
using OpenTelemetry.Trace;
using System.Diagnostics.Metrics;

namespace Pelberia.Infrastructure.Telemetry;

public static class OpenTelemetrySetup
{
    public static IHttpLocalStorageResendService SetupLocalStorageResiliency(OpenTelemetryOptions options)
    {
        var httpLocalStorage = new HttpLocalStorageProvider(options.LocalStoragePath, options.TelemetryBaseUri, options.FileSystem);
        var httpLocalStorageResendService = new HttpLocalStorageResendService(httpLocalStorage);
        // The service is started here, so it is already running when the logger factory and
        // exporter are created.
        httpLocalStorageResendService.Start();
        return httpLocalStorageResendService;
    }

    public static ILoggerFactory SetupLoggingProvider(OpenTelemetryOptions options, IHttpLocalStorageResendService httpLocalStorageResendService)
    {
        // The enricher is built once outside the builder lambda, so a single instance serves every
        // log record from this factory.
        var enricher = new LogRecordEnricher(options.AppContextProvider, options.UserContextProvider, options.ViewContextProvider);
        return LoggerFactory.Create(builder =>
        {
            builder.AddOpenTelemetry(logging =>
            {
                logging.SetResourceBuilder(TelemetryResourceBuilder.Create(options));
                // Processors are added in order: the enricher comes before any additional
                // processor.
                logging.AddProcessor(enricher);
                if (options.AdditionalLogProcessor != null)
                {
                    logging.AddProcessor(options.AdditionalLogProcessor);
                }

                // When export is disabled, records still pass through the processors but no OTLP
                // exporter is attached.
                if (!options.DisableOtlpExport)
                {
                    logging.AddOtlpExporter((exporterOptions, processorOptions) =>
                    {
                        exporterOptions.Endpoint = options.LogsEndpoint;
                        exporterOptions.Protocol = OtlpExportProtocol.HttpProtobuf;
                        processorOptions.BatchExportProcessorOptions.ScheduledDelayMilliseconds = options.BatchDelayMilliseconds;
                        // The exporter's own timeout is passed in, so the HttpClient gives up at
                        // the same point the exporter expects.
                        exporterOptions.HttpClientFactory = () => CreateHttpClient(options, httpLocalStorageResendService, exporterOptions.TimeoutMilliseconds);
                    });
                }
            });
        });
    }

    public static void Initialize(OpenTelemetryOptions options)
    {
        TelemetryContextProviders.Configure(options);
        var httpLocalStorageResendService = SetupLocalStorageResiliency(options);
        var loggerFactory = SetupLoggingProvider(options, httpLocalStorageResendService);
        OpenTelemetryClient.Instance.Initialize(loggerFactory, httpLocalStorageResendService, options.ServiceName, options.TelemetryVersion, options.ShutdownFlushTimeoutMilliseconds);
    }

    private static HttpClient CreateHttpClient(OpenTelemetryOptions options, IHttpLocalStorageResendService httpLocalStorageResendService, int timeoutMilliseconds)
    {
        // Requests enter the local-storage retry handler first. It wraps the bearer-token handler,
        // which in turn wraps the plain HttpClientHandler.
        var handler = new HttpLocalStorageRetryHandler(
            new BearerTokenDelegatingHandler(new HttpClientHandler(), options.AccessTokenProvider),
            httpLocalStorageResendService
        );
        return new HttpClient(handler) { Timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds) };
    }
}
