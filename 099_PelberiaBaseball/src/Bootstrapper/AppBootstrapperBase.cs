/*
 * Bootstraps the desktop app for baseball or softball. Initialize queues Avalonia AfterSetup
 * callbacks for the custom platform, logging, telemetry, error handlers, native controls, PDF and
 * migrations. Those callbacks run later, once the builder completes setup, so RegisterAppServices,
 * SetSport, RegisterVideoHandlers and RegisterEditorIntegration run before any of them. Logging
 * and the services share AppContainer.Current, and the logging enricher and HTTP client resolve
 * their dependencies lazily from it. Subclasses supply the video and native control handlers. On
 * exit, the log and telemetry are flushed in parallel under a shared timeout.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Pelberia.Baseball.App;
using Pelberia.Baseball.Configuration;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.IdentityServer;
using Pelberia.Baseball.Data;
using Pelberia.Baseball.Data.Offline;
using Pelberia.Baseball.Data.Provider;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Security;
using Pelberia.Baseball.Video;
using Pelberia.Baseball.Video.Configuration;
using Pelberia.Baseball.Video.EditorApp;
using Pelberia.Common.Security;
using Pelberia.Controls.Native;
using Pelberia.Data;
using Pelberia.Infrastructure.Logger.Serilog;
using Pelberia.Pdf;
using Pelberia.Security.IdentityServer;
using LightInject;
using Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting;
using Serilog.Sinks.Http;
using Serilog.Sinks.LogstashHttp;
using IUserContext = Pelberia.Baseball.Data.Offline.IUserContext;
using LoggerConfiguration = Serilog.LoggerConfiguration;
using IIdentityServerConfiguration = Pelberia.Security.IdentityServer.IIdentityServerConfiguration;

namespace Pelberia.Baseball.Bootstrapper;

public abstract class AppBootstrapperBase
{
    #region OS Version

    public class OSVersion
    {
        public string Name { get; set; }
        public string Version { get; set; }
        public string Arch { get; set; }

        public string Description { get; set; }

        public string OSName { get; set; }
        public string OSVer { get; set; }
    }

    public static OSVersion GetOSVersion()
    {
        // Starts the command without a shell or window, waits for it to end, then returns all of
        // its redirected standard output as one string.
        string exec(string exe, string arguments)
        {
            using var process = Process.Start(new ProcessStartInfo(exe, arguments) { UseShellExecute = false, RedirectStandardOutput = true, CreateNoWindow = true });
            process.WaitForExit();
            return process.StandardOutput.ReadToEnd();
        }

        // Name, Arch, Version and Description come from the runtime on every platform; OSName and
        // OSVer are added below only for Windows and macOS.
        var platform = Environment.OSVersion.Platform;
        var os = new OSVersion
        {
            Name = platform.ToString(),
            Arch = RuntimeInformation.OSArchitecture.ToString(),
            Version = Environment.OSVersion.Version.ToString(),
            Description = RuntimeInformation.OSDescription
        };
        try
        {
            switch (platform)
            {
                case PlatformID.Win32NT:
                    // For an output line such as "Microsoft Windows [Version 10.0.19045.1]",
                    // osname captures "Microsoft Windows" and osversion captures "10.0.19045.1".
                    // Because .*? stops at a newline, osname only takes text from the line that
                    // holds the bracket.
                    var rx = @"(?<osname>.*?) \[Version (?<osversion>\d+\.\d+.\d+(\.\d+)?)\]";
                    var s = exec("cmd", "/c ver");
                    // The 500 ms match timeout throws RegexMatchTimeoutException when exceeded,
                    // and the catch below handles it.
                    var m = Regex.Match(s, rx, RegexOptions.None, TimeSpan.FromMilliseconds(500));
                    if (m.Success)
                    {
                        os.OSVer = m.Groups["osversion"]?.Value;
                        os.OSName = m.Groups["osname"]?.Value;
                    }
                    break;
                case PlatformID.MacOSX:
                // The runtime may report macOS as Unix, so this guard sends that case to sw_vers
                // as well.
                case PlatformID.Unix when RuntimeInformation.IsOSPlatform(OSPlatform.OSX):
                    os.OSVer = exec("sw_vers", "-productVersion").Trim();
                    os.OSName = exec("sw_vers", "-productName").Trim();
                    break;
            }
        }
        catch(Exception ex)
        {
            // Any failure, such as a missing tool, leaves OSName and OSVer null while the
            // runtime-derived fields are still returned.
            Console.WriteLine($"failed get os specific version {ex.Message}");
        }
        return os;
    }

    #endregion OS Version

    #region Logging

    /// <summary>
    /// Builds the global Serilog logger from enrichers, a rolling file, a trace sink and a durable
    /// Logstash HTTP sink, assigns it to Log.Logger and returns it. Each call creates a new
    /// SessionId.
    /// </summary>
    internal static Serilog.ILogger InitializeLogging(bool isBaseball, string logstashUrl = null)
    {
        var entryAssemblyName = Assembly.GetEntryAssembly().GetName();
        var osVersion = GetOSVersion();
        var logger = new LoggerConfiguration()
            .Enrich.FromLogContext()
            .Enrich.WithProperty("Os", osVersion, true)
            .Enrich.WithProperty("ApplicationVersion", AppVersion.Current, true)
            .Enrich.WithProperty("Application", isBaseball ? "BaseballApp" : "SoftballApp")
            .Enrich.WithProperty("Executable", entryAssemblyName.Name)
            .Enrich.WithProperty("SessionId", Guid.NewGuid())
            .Enrich.With(new ApplicationStateLogEnricher(new Lazy<IApplicationStateProvider>(AppContainer.Current.GetInstance<IApplicationStateProvider>)))
            .RollingFile(
                ConfigurationProvider.LogsFolder,
                () => $"{AppVersion.Current.ReleaseType?.ToUpper()} #{AppVersion.Current.AsVersion} {AppVersion.Current.BaseAddress}, {osVersion.Description}");
        // The trace sink accepts Verbose, but the Information minimum set on the whole logger
        // below still filters out lower levels.
        logger.WriteTo.Trace(Serilog.Events.LogEventLevel.Verbose, "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level}] {Message}{NewLine}{Exception}");

        // An explicit argument wins; otherwise the "Logstash" app setting supplies the endpoint.
        logstashUrl ??= System.Configuration.ConfigurationManager.AppSettings["Logstash"];
        // Events are buffered to daily files whose {Date} part is filled in per day, so they can
        // survive a restart before they are sent.
        var bufferPath = Path.Combine(ConfigurationProvider.LogsFolder, "bulklog-{Date}.jsonl");
        var httpClient = new LogstashHttpClient(new Lazy<IBaseballAuthenticationService>(AppContainer.Current.GetInstance<IBaseballAuthenticationService>), null);
        var textFormatter = new LogstashHttpJsonFormatter();
        var batchFormatter = new LogstashBulkBatchFormatting();
        // Up to 31 buffer files are kept, and each event body is limited to 1000 bytes.
        Log.Logger = logger.MinimumLevel.Information()
        .WriteTo.DurableHttpUsingTimeRolledBuffers(logstashUrl, bufferPath, retainedBufferFileCountLimit: 31, eventBodyLimitBytes: 1000, formatter: textFormatter, batchFormatter: batchFormatter, httpClient: httpClient)
        .CreateLogger();

        return Log.Logger;
    }
    #endregion Logging

    protected abstract void RegisterVideoHandlers();

    protected abstract void RegisterNativeControlHandlers();

    /// <summary>
    /// Empty by default; subclasses override it to register platform-specific pieces before logging
    /// starts.
    /// </summary>
    protected virtual void RegisterCustomPlatform() { }

    protected virtual void RegisterEditorIntegration()
    {
        AppContainer.Current.RegisterSingleton<IEditorLauncher, EditorLauncher>();
    }

    /// <summary>
    /// Registers the app's services in AppContainer. SetSport relies on IConfigurationProvider
    /// being registered here, so this must run first.
    /// </summary>
    protected virtual void RegisterAppServices()
    {
        // Splat (the views' markup and ReactiveUI) resolves from the app's container.
        Splat.Locator.SetLocator(new LightInjectDependencyResolver(Splat.Locator.CurrentMutable, AppContainer.Current.Container));
        BaseballServices.Register(AppContainer.Current.Container);

        AppContainer.Current.RegisterSingleton<INativeControlHandlerService, NativeControlHandlerService>();
        AppContainer.Current.RegisterSingleton<ITokenProvider, IsolatedStorageTokenProvider>();
        AppContainer.Current.RegisterSingleton<IIdentityServerNotifications, IdentityServerNotifications>();
        AppContainer.Current.RegisterSingleton<IIdentityServerConfiguration, IdentityServerConfiguration>();
        // The sign-in over the identity server, in the login dialog the app registers.
        AppContainer.Current.RegisterSingleton<IAuthenticationService, BrowserLoginDialogIdentityServerService>();
        AppContainer.Current.RegisterSingleton<IApplicationController, ApplicationController>();
        // One ConfigurationProvider per container. The interface registrations below resolve
        // through it, so all of them share the same instance and the same cached settings.
        AppContainer.Current.Container.Register<ConfigurationProvider>(new PerContainerLifetime());
        AppContainer.Current.Container.Register<IConfigurationProvider>(f => f.GetInstance<ConfigurationProvider>());
        AppContainer.Current.Container.Register<IOfflineConfiguration>(f => f.GetInstance<ConfigurationProvider>());
        AppContainer.Current.Container.Register<ILocalStorage>(f => f.GetInstance<ConfigurationProvider>());
        AppContainer.Current.Container.Register<IVideoConfigurationProvider>(f => f.GetInstance<ConfigurationProvider>());
        AppContainer.Current.Container.RegisterSingleton<IUserContext, UserContext>();
        AppContainer.Current.Container.Register<IOfflineBaseballAuthenticationServiceUserContext, OfflineBaseballAuthenticationServiceUserContext>();
        // These are taken from the data provider's Security and Teams properties whenever they are
        // requested.
        AppContainer.Current.Container.Register<ISecurityDataProvider>(f => f.GetInstance<IBaseballDataProvider>().Security);
        AppContainer.Current.Container.Register<ITeamDataProvider>(f => f.GetInstance<IBaseballDataProvider>().Teams);
        AppContainer.Current.Container.RegisterSingleton<OfflineBaseballAuthenticationService>();
        // Registered under the name "Real", forwarding to the single
        // OfflineBaseballAuthenticationService instance.
        AppContainer.Current.Container.RegisterSingleton<IBaseballAuthenticationService>(f => f.GetInstance<OfflineBaseballAuthenticationService>(), "Real");

        AppContainer.Current.RegisterSingleton<IVideoFolderManagement, VideoPlayer.VideoPlayer.VideoCacheManagement>();

        // Windows uses its data protection API; the other platforms a key file of the user's.
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            AppContainer.Current.RegisterService<IEncryptionService, WinEncryptionService>();
        }
        else
        {
            AppContainer.Current.RegisterService<IEncryptionService, KeyFileEncryptionService>();
        }
    }

    /// <summary>
    /// Order matters: services are registered before SetSport reads IConfigurationProvider from the
    /// container, and the AfterSetup callbacks run in the order they were added.
    /// </summary>
    public void Initialize(AppBuilder builder, bool isBaseball)
    {
        builder
            .AfterSetup(_ => RegisterCustomPlatform())
            .AfterSetup(_ => InitializeLogging(isBaseball))
            .AfterSetup(_ => BaseballTelemetry.IsTelemetryEnabled = true)
            .AfterSetup(_ => BaseballTelemetry.Initialize(isBaseball))
            .SetupGlobalErrorHandlers()
            .AfterSetup(_ => RegisterNativeControlHandlers())
            .AfterSetup(_ => PdfPlatform.Register())
            .AfterSetup(_ => AppMigrations.TryMigrate());

        RegisterAppServices();

        SetSport(isBaseball);

        RegisterVideoHandlers();
        RegisterEditorIntegration();

        // The application instance is only available once setup has run, so the exit handler is
        // attached in a callback.
        builder.AfterSetup(b => b.Instance.OnExit(OnApplicationExit));
    }

    /// <summary>
    /// Pushes the sport choice into the configuration instance and into several static flags and
    /// filters. Because those are static, the last call wins for the whole process.
    /// </summary>
    private void SetSport(bool isBaseball)
    {
        AppContainer.Current.GetInstance<IConfigurationProvider>().IsBaseball = isBaseball;
        IdentityServerConfiguration.IsBaseball = isBaseball;
        IdentityServerNotifications.IsBaseball = isBaseball;
        GroupPitchTypeOptionsExtensions.IsBaseball = isBaseball;
        BattingPositionFilter.InitBattingPositionFilter(isBaseball);
        EventTypesFilter.InitEventTypesFilter(isBaseball);
        BaserunnerMovementFilter.BaserunnerMovementOutFilter.InitBaserunnerMovementOutFilter(isBaseball);
    }

    /// <summary>
    /// Upper bound on how long exit waits for the log and telemetry flushes together.
    /// </summary>
    static readonly TimeSpan CloseAndFlushLogTimeout = TimeSpan.FromSeconds(5);

    protected virtual void OnApplicationExit(object sender, EventArgs e)
    {
        // Both flushes run at the same time, so the wait is at most 5 seconds rather than 5
        // seconds each.
        var closeTask = Task.Run(TryToCloseAndFlushLog);
        var stopTask = Task.Run(BaseballTelemetry.StopAndFlush);
        // WaitAll returns false on timeout; the flushes are not cancelled, and exit continues
        // regardless.
        if (Task.WaitAll( new[] { closeTask, stopTask }, CloseAndFlushLogTimeout))
        {
            Console.WriteLine("Log closed and flushed successfully.");
        }
        else
        {
            Console.Error.WriteLine($"Failed to close and flush log: timed out after {CloseAndFlushLogTimeout.TotalSeconds} seconds.");
        }
    }

    /// <summary>
    /// Catches every exception so that a failed flush is only reported to stderr.
    /// </summary>
    static void TryToCloseAndFlushLog()
    {
        try
        {
            Log.CloseAndFlush();
        }
        catch (Exception e)
        {
            Console.Error.WriteLine($"Failed to close and flush log: {e}");
        }
    }
}
