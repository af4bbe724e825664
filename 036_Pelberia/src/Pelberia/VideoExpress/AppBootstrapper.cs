/*
 * Configures and starts the desktop application: Initialize chains trace logging, the global error
 * handlers and ReactiveUI onto the Avalonia builder, then runs four setup steps in an AfterSetup
 * callback before entering the classic desktop lifetime. The order of those steps matters, because
 * SetApplicationName, SetupLogging and SetupNetworking all resolve IConfigurationService from the
 * Splat locator, and SetupLogging also resolves IUserService, all of which
 * RegisterWebClientServices adds. Most services are registered twice: the concrete type with
 * RegisterSingleton, then the interface against that type with Register. SetupLogging replaces the
 * global Serilog Log.Logger that the rest of the app writes through.
 */
using Avalonia;
using Avalonia.ReactiveUI;
using Avalonia.Controls;
using ReactiveUI;
using Splat;
using Serilog;
using System;
using System.Net;
using System.Reflection;
using Avalonia.Threading;
using Avalonia.Controls.ApplicationLifetimes;
using Pelberia.VideoExpress.Core.Resources;
using Pelberia.VideoExpress.Model.Extensions;
using System.IO;
using Refit;
using Polly;
using Polly.Extensions.Http;
using System.Net.Http;
using Pelberia.VideoExpress.Services;
using Pelberia.VideoExpress.Model.Interfaces;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.Extensions.Http;
using Pelberia.VideoExpress;
using Microsoft.Extensions.Logging;
using Serilog.Formatting;
using Pelberia.Logger;
using Pelberia.Infrastructure.Logger.Serilog;
using Serilog.Core;
using Serilog.Events;
using Serilog.Extensions.Logging;
using Serilog.Sinks.LogstashHttp;
using System.Security.Authentication;
using Pelberia.Video.Express.Client;
using Pelberia.Asset.UploadService.Client;
using Pelberia.Common.Security;
using Pelberia.Common.Services;
using IUploadService = Pelberia.VideoExpress.Model.Interfaces.IUploadService;

namespace Pelberia.VideoExpress
{
    public static class AppBootstrapper
    {
        /// <summary>
        /// SetupGlobalErrorHandlers adds its own AfterSetup callback earlier in the chain, so the
        /// dispatcher error hook is attached before the service setup below runs.
        /// </summary>
        public static void Initialize(this AppBuilder builder, string[] args)
        {
            builder
                .LogToTrace()
                .SetupGlobalErrorHandlers()
                .UseReactiveUI()
                .AfterSetup(b =>
                {
                    // Must stay first: the three following steps read configuration from the
                    // locator, and it is only registered here.
                    RegisterWebClientServices();
                    SetApplicationName();
                    SetupLogging();
                    SetupNetworking();
                })
                .StartWithClassicDesktopLifetime(args);
        }

        private static void SetApplicationName()
        {
            var config = Locator.Current.GetService<IConfigurationService>();

            var applicationName = Master.ApplicationName;

            // An empty AppVersion or "Production" leaves the bare name; for example, AppVersion
            // "Beta" appends " Beta" to it.
            if (!string.IsNullOrEmpty(config.AppVersion) && config.AppVersion != "Production")
                applicationName += $" {config.AppVersion}";

            Application.Current.Name = applicationName;
        }

        private static void SetupNetworking()
        {
            var config = Locator.Current.GetService<IConfigurationService>();
            // Per-host connection limit is the download thread count plus 5, so 8 download threads
            // give 13 connections and the download workers alone cannot use up the limit.
            ServicePointManager.DefaultConnectionLimit = config.DownloadMaxThreads + 5;
        }

        private static void RegisterWebClientServices()
        {
            ServiceLocator.Register<IWebServiceClient, BaseWebServiceClient>(Locator.CurrentMutable);

            ServiceLocator.RegisterSingleton<DiskFileService>(Locator.CurrentMutable);
            ServiceLocator.Register<IFileService, DiskFileService>(Locator.CurrentMutable);

            ServiceLocator.RegisterSingleton<ConfigurationService>(Locator.CurrentMutable);
            ServiceLocator.Register<IConfigurationService, ConfigurationService>(Locator.CurrentMutable);

            ServiceLocator.RegisterSingleton<TimeZoneService>(Locator.CurrentMutable);
            ServiceLocator.Register<ITimeZoneService, TimeZoneService>(Locator.CurrentMutable);

            ServiceLocator.RegisterSingleton<UserService>(Locator.CurrentMutable);
            ServiceLocator.Register<IUserService, UserService>(Locator.CurrentMutable);

            ServiceLocator.RegisterSingleton<DataService>(Locator.CurrentMutable);
            ServiceLocator.Register<IDataService, DataService>(Locator.CurrentMutable);

            ServiceLocator.RegisterSingleton<LegacyUploadDataService>(Locator.CurrentMutable);
            ServiceLocator.Register<ILegacyUploadDataService, LegacyUploadDataService>(Locator.CurrentMutable);
            // Unlike its neighbours, UploadPool gets no RegisterSingleton call of its own.
            ServiceLocator.Register<IUploadPool, UploadPool>(Locator.CurrentMutable);

            ServiceLocator.RegisterSingleton<LegacyUploadProcess>(Locator.CurrentMutable);
            ServiceLocator.Register<ILegacyUploadProcess, LegacyUploadProcess>(Locator.CurrentMutable);

            ServiceLocator.RegisterSingleton<UploadProcess>(Locator.CurrentMutable);
            ServiceLocator.Register<IUploadProcess, UploadProcess>(Locator.CurrentMutable);

            ServiceLocator.RegisterSingleton<UploadService>(Locator.CurrentMutable);
            ServiceLocator.Register<IUploadService, UploadService>(Locator.CurrentMutable);

            ServiceLocator.RegisterSingleton<DownloadService>(Locator.CurrentMutable);
            ServiceLocator.Register<IDownloadService, DownloadService>(Locator.CurrentMutable);

            // These four are registered only as concrete types, so consumers such as the
            // repository factory below resolve them by class, not by interface.
            ServiceLocator.RegisterSingleton<DownloadFileChunkService>(Locator.CurrentMutable);
            ServiceLocator.RegisterSingleton<DownloadFileService>(Locator.CurrentMutable);
            ServiceLocator.RegisterSingleton<DownloadHLSTransmuxService>(Locator.CurrentMutable);
            ServiceLocator.RegisterSingleton<DownloadLocationService>(Locator.CurrentMutable);
            ServiceLocator.Register<Services.IDownloadLocationService, DownloadLocationService>(Locator.CurrentMutable);

            // The factory resolves its three dependencies only when it runs, so they must be
            // registered by then; DownloadFileService is not among them.
            ServiceLocator.RegisterSingleton<DownloadFileServiceRepository>(
                Locator.CurrentMutable,
                factory: () => new DownloadFileServiceRepository(
                    Locator.Current.GetService<DownloadHLSTransmuxService>(),
                    Locator.Current.GetService<DownloadFileChunkService>(),
                    Locator.Current.GetService<DownloadLocationService>()));
            ServiceLocator.Register<IDownloadFileServiceRepository, DownloadFileServiceRepository>(Locator.CurrentMutable);

            ServiceLocator.RegisterSingleton<DownloadDataService>(Locator.CurrentMutable);
            ServiceLocator.Register<IDownloadDataService, DownloadDataService>(Locator.CurrentMutable);

            ServiceLocator.RegisterSingleton<SportConfigService>(Locator.CurrentMutable);
            ServiceLocator.Register<ISportConfigService, SportConfigService>(Locator.CurrentMutable);

            // VideoExpress Api Client
            var config = Locator.Current.GetService<IConfigurationService>();

            // Configuration is read now, so the API client uses the URL that is set at
            // registration time.
            RestServiceFactory.RegisterApiServiceClient<IVideoExpressApiService>(Locator.CurrentMutable, config.VideoExpressClientUrl);

            ServiceLocator.RegisterSingleton<UploadManager>(Locator.CurrentMutable, () =>
            {
                // Integer division by 1 MiB truncates: an UploadChunkSize of 5,242,880 gives 5,
                // while anything under 1,048,576 gives 0; the same value serves as both chunk size
                // and multipart threshold.
                var multipartThresholdMb = config.UploadChunkSize / (1024 * 1024);
                // The upload token getter ignores its arguments and defers to
                // RestServiceFactory.GetAccessToken, which throws when no valid token is set.
                var options = new UploadManagerOptions
                {
                    SaveUploadDefinitions = false,
                    MaxParallelUploadRequests = config.UploadMaxThreads,
                    MultipartChunkSizeMb = multipartThresholdMb,
                    MultipartThresholdMb = multipartThresholdMb,
                    UploadApi =
                    {
                        Url = config.UploadClientUrl,
                        AuthTokenGetter = (_, ct) => RestServiceFactory.GetAccessToken(),
                    },
                    UploadSpeedTrackingInterval = config.UploadSpeedTrackingInterval,
                    UploadSpeedUpdateInterval = config.UploadSpeedUpdateInterval,
                };
                
                // in order to reuse existing serilog logger we need to wrap it in SerilogLoggerFactory
                var loggerFactory = new SerilogLoggerFactory(Log.Logger, dispose: false);
                // Log.Logger is read when this factory runs, so it reaches the configured sinks
                // only if that happens after SetupLogging assigns it.
                var logger = loggerFactory.CreateLogger<UploadManager>();
                
                return new UploadManager(options, logger);
            });
            ServiceLocator.Register<IUploadManager, UploadManager>(Locator.CurrentMutable);
        }

        private static void SetupLogging()
        {
            var config = Locator.Current.GetService<IConfigurationService>();

            var entryAssemblyName = Assembly.GetEntryAssembly().GetName();

            // SessionId is a new Guid per process, so every event from one run shares it; the user
            // enricher is given IUserService now, so that service must already be registered.
            var loggerConfiguration = new LoggerConfiguration()
                    .Enrich.WithProperty("OsVersion", $"{ Environment.OSVersion} { (Environment.Is64BitOperatingSystem ? "x64" : "x32")}")
                    .Enrich.WithProperty("Version", config.BuildVersion)
                    .Enrich.WithProperty("Application", "VideoExpress")
                    .Enrich.WithProperty("AppVersion", config.AppVersion)
                    .Enrich.WithProperty("Executable", entryAssemblyName.Name)
                    .Enrich.WithProperty("SessionId", Guid.NewGuid())
                    .Enrich.With(new UserIDLogEventEnricher(Locator.Current.GetService<IUserService>()));

            // Must stay in step with the file template below, which prints {ThreadId} only under
            // the same flag.
            if (config.LogThreadId)
                loggerConfiguration = loggerConfiguration.Enrich.With(new ThreadIdLogEventEnricher());

            // Verbose lets every event reach the sinks, and each sink filters for itself; the
            // in-memory sink keeps Debug and above.
            loggerConfiguration = loggerConfiguration.MinimumLevel.Verbose()
                .WriteTo.Sink(new MemorySink(config.Log), Serilog.Events.LogEventLevel.Debug);

            // 10 × 1024 × 1024 bytes, so each log file rolls over at 10 MiB.
            var logFileSizeLimit = 10485760L;

            // Logstash shipping is off unless a level is configured; events are buffered in files
            // under the root directory's Logstash folder per AppVersion, up to 1073741824 bytes (1
            // GiB), and the HTTP client receives a delegate that reads the current user token each
            // time it is invoked.
            if (config.LogstashLogEventLevel != null)
            {
                loggerConfiguration = loggerConfiguration.WriteTo.DurableHttpUsingFileSizeRolledBuffers(
                    requestUri: config.Logstash,
                    bufferBaseFileName: Path.Combine(config.VideoExpressRootDirectory, "Logstash", config.AppVersion),
                    bufferFileSizeLimitBytes: 1073741824L,
                    httpClient: new LoggingProxyHttpClient(() => Locator.Current.GetService<IUserService>().Token),
                    textFormatter: new LogstashHttpJsonFormatter(false, null, true, null, false),
                    batchFormatter: new LogstashBulkBatchFormatting(),
                    restrictedToMinimumLevel: config.LogstashLogEventLevel.Value
                );
            }

            // File logging only happens with a non-blank path; writes are buffered and flushed
            // every 5 seconds, and files roll at the 10 MiB limit with at most 30 kept.
            if (!string.IsNullOrWhiteSpace(config.LogPath))
            {
                var outputTemplatePrefix = config.LogThreadId ? " [{ThreadId}]" : string.Empty;

                loggerConfiguration = loggerConfiguration.WriteTo.File(
                    config.LogPath,
                    restrictedToMinimumLevel: Serilog.Events.LogEventLevel.Debug,
                    outputTemplate: "{Timestamp:MM/dd HH:mm:ss.fff}" + outputTemplatePrefix + "    {Message}{NewLine}{Exception}",
                    rollOnFileSizeLimit: true,
                    buffered: true,
                    flushToDiskInterval: TimeSpan.FromSeconds(5),
                    fileSizeLimitBytes: logFileSizeLimit,
                    retainedFileCountLimit: 30);

            }

            // Replaces the global logger; anything logged before this line went to whatever
            // Log.Logger was previously.
            Log.Logger = loggerConfiguration.CreateLogger();
            // The finished logger is also passed to SynergySerilogLogger.Initialize.
            SynergySerilogLogger.Initialize(Log.Logger);
        }
    }
}
