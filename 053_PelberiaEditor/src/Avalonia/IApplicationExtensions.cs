/*
 * Sets up process-wide error handling, logging and telemetry as extension methods on IApplication.
 * Exceptions from the application, the AppDomain, unobserved tasks, forgotten tasks and ReactiveUI
 * all flow into HandleExceptionByType, which picks a Handle overload by exception type. Each
 * overload logs the error, and several also queue a message box through the dialog service on the
 * dispatcher; some of those boxes end the process when closed. SetupLogging replaces the global
 * Serilog logger, SetupTelemetry starts the OpenTelemetry client over a local resend store, and
 * OnShutdown flushes both.
 */
using Pelberia.Client;
using Pelberia.Client.Communication;
using Pelberia.Client.Data;
using Pelberia.Client.Media;
using Pelberia.Client.Media.Interfaces;
using Pelberia.Client.Security;
using Pelberia.Client.Telemetry;
using Pelberia.Client.Telemetry.Ext;
using Pelberia.Data;
using Pelberia.Data.Composition;
using Pelberia.Data.Local;
using Pelberia.Data.Web;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.LiveCapture;
using Pelberia.Editor.Model;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.View;
using Pelberia.Editor.ViewModel;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Resources;
using Pelberia.Infrastructure.Editor.Utilities;
using Pelberia.Infrastructure.Logger.Serilog;
using Pelberia.VideoPlayer.FFME.Avalonia;

using OpenTelemetry;
using OpenTelemetry.Logs;
using OpenTelemetry.Metrics;
using OpenTelemetry.Trace;

using ReactiveUI;

using Serilog;
using Serilog.Events;

using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading.Tasks;
using Constants = Pelberia.Editor.Model.Constants;
using LoggerConfiguration = Serilog.LoggerConfiguration;
using TelvaRia.Core.Logging;

namespace Pelberia.Editor.Avalonia;

public static class IApplicationExtensions
{
    /// <summary>
    /// Lazy, so the dispatcher is resolved only when the first error dialog is queued, not when the
    /// class is first used.
    /// </summary>
    private static readonly Lazy<IDispatcher> Dispatcher = new(DependencyResolver.Get<IDispatcher>);

    public static void RegisterExceptionHandling(this IApplication app)
    {
        app.OnUnhandledException += HandleExceptionByType;
        AppDomain.CurrentDomain.UnhandledException += AppDomainOnUnhandledException;
        TaskScheduler.UnobservedTaskException += TaskSchedulerOnUnobservedTaskException;
        SynergyTaskExtensions.ForgottenTaskException += ForgottenTaskExceptionHandler;
        // ReactiveUI sends errors that no subscription handled to this observer, so they reach the
        // same type dispatch as every other source.
        RxApp.DefaultExceptionHandler = app.GetExceptionHandler();
    }

    public static IObserver<Exception> GetExceptionHandler(this IApplication app)
    {
        return new RxAppHandler();
    }

    [HandleProcessCorruptedStateExceptions]
    [SecurityCritical]
    static void AppDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        // ExceptionObject is typed object and need not be an Exception. In that case its text, or
        // "Unknown error" when it is null, is wrapped in UnhandledErrorException.
        var ex = e.ExceptionObject as Exception ?? new UnhandledErrorException(e.ExceptionObject?.ToString() ?? "Unknown error");

        if (e.IsTerminating) // CLR close due to some fatal exception
        {
            // While the runtime is terminating, no dialog is attempted; the crash is logged as
            // fatal and the logger is flushed so the entry reaches its sinks.
            Log.Logger.Fatal(ex, @"Application crash.");
            Log.CloseAndFlush();
            return;
        }

        HandleExceptionByType(ex);
    }

    static void TaskSchedulerOnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
    {
        // Flatten unwraps nested AggregateExceptions, so each leaf exception is dispatched on its
        // own. The whole aggregate is then logged once more as a task error.
        foreach (var ex in e.Exception.Flatten().InnerExceptions)
        {
            HandleExceptionByType(ex);
        }
        Log.Logger.Error(e.Exception, "Task exception");
    }

    static void ForgottenTaskExceptionHandler(object sender, UnobservedTaskExceptionEventArgs e)
    {
        foreach (var ex in e.Exception.Flatten().InnerExceptions)
        {
            // Of the forgotten task failures, only DataLostLocalDbException reaches the handlers
            // and their dialog; every other one is only logged as a warning.
            if (ex is DataLostLocalDbException)
            {
                HandleExceptionByType(ex);
            }
        }
        Log.Logger.Warning(e.Exception, "Forgotten exception");
    }

    static void HandleExceptionByType(Exception ex)
    {
        // A switch takes the first matching case, so an exception deriving from an earlier listed
        // type goes to that earlier handler. For example, DataLostLocalDbException lands in the
        // LocalDbException case. A null exception matches no case and is ignored.
        switch (ex)
        {
            case NotAuthorizedException notAuthorizedEx:
                Handle(notAuthorizedEx); break;
            case SynergyWebServiceException synergyWebServiceEx:
                Handle(synergyWebServiceEx); break;
            case LocalDbException localDbEx:
                Handle(localDbEx); break;
            case NotSupportedInOfflineModeException notSupportedInOfflineEx:
                Handle(notSupportedInOfflineEx); break;
            case ReportableException reportableEx:
                Handle(reportableEx); break;
            case ReportableDataException reportableDataEx:
                Handle(reportableDataEx); break;
            case AggregateException aggregateEx:
                // Handling an aggregate calls back into this dispatch, so nested aggregates are
                // walked down to their leaves.
                Handle(aggregateEx); break;
            case not null:
                Handle(ex); break;
        }
    }

    static void Handle(AggregateException ex)
    {
        foreach (var innerEx in ex.InnerExceptions)
        {
            HandleExceptionByType(innerEx);
        }
    }

    static void Handle(Exception ex)
    {
        // Exceptions of any unlisted type are only logged with the generic message, and no dialog
        // is shown.
        LogError($"{Strings.UnexpectedErrorMessage} {Strings.PersistentProblemMessage}", ex);
    }

    static void Handle(NotAuthorizedException ex)
    {
        string header = Strings.ServiceErrorTitle;
        // The inner exception's message is shown when it has text; otherwise the two
        // authentication strings are joined with a space.
        string message = string.IsNullOrEmpty(ex.InnerException?.Message)
            ? $"{Strings.NotConnectedAuthenticationFailedMessage} {Strings.AuthenticationFailedMessage}"
            : ex.InnerException.Message;

        LogError(message, ex);
        ShowError(header, message);
    }

    static void Handle(SynergyWebServiceException ex)
    {
        string header = Strings.ServiceErrorTitle;
        string message = $"{Strings.ServiceErrorMessage} {Strings.CheckNetworkAndRefreshMessage}";

        LogError(message, ex);
        ShowError(header, message);
    }

    static void Handle(LocalDbException localDbEx)
    {
        string header = Strings.DataServiceError;

        var contactSupportAction = Strings.DataServiceError_Support;

        string lineBreak = Environment.NewLine + Environment.NewLine;

        LogError(localDbEx.Message, localDbEx);

        // Only data-loss failures show a dialog, and it is blocking: closing it ends the process.
        // Any other local database error is only logged.
        if (localDbEx is DataLostLocalDbException dataLostEx)
        {
            // The inner exception picks the message text. An unlisted inner type, or a null inner
            // exception, falls to the default case and gets the IO text.
            switch (dataLostEx.InnerException)
            {
                case NoSpaceAvailableLocalDbException:
                    ShowError(header, $"{Strings.DataServiceError_NoSpaceLeft}{lineBreak}{contactSupportAction}", true);
                    break;
                case CorruptedLocalDbException:
                    ShowError(header, $"{Strings.DataServiceError_Corrupted}{lineBreak}{contactSupportAction}", true);
                    break;
                case DatabaseAlreadyInUseException:
                    ShowError(header, $"{Strings.DataServiceError_AlreadyInUse}{lineBreak}{contactSupportAction}", true);
                    break;
                case UnauthorizedAccessLocalDbException:
                    ShowError(header, $"{Strings.DataServiceError_Unauthorized}{lineBreak}{contactSupportAction}", true);
                    break;
                case IOErrorLocalDbException:
                    ShowError(header, $"{Strings.DataServiceError_IO}{lineBreak}{contactSupportAction}", true);
                    break;
                default:
                    ShowError(header, $"{Strings.DataServiceError_IO}{lineBreak}{contactSupportAction}", true);
                    break;
            }
        }
    }

    static void Handle(NotSupportedInOfflineModeException ex)
    {
        string header = Strings.ServiceErrorTitle;
        // A null Message becomes an empty string, so the log and the dialog still receive text.
        string message = ex.Message ?? "";

        LogError(message, ex);
        ShowError(header, message);
    }

    static void Handle(ReportableException ex)
    {
        string header = Strings.ServiceErrorTitle;
        string message = ex.Message ?? "";

        LogError(message, ex);
        ShowError(header, message);
    }

    static void Handle(ReportableDataException ex)
    {
        string header = Strings.ServiceErrorTitle;
        string message = ex.Message ?? "";

        LogError(message, ex);
        ShowError(header, message);
    }

    static void ShowError(string header, string message, bool blocking = false)
    {
        var dialogService = DependencyResolver.Get<IDialogService>();

        // For blocking errors, the close callback logs a fatal entry, flushes the logger and exits
        // the process with a fixed exit code; the int? result passed to the callback is ignored.
        Action<int?> onClosed = blocking ? (_) =>
        {
            Log.Fatal("Blocking error - exiting application");
            Log.CloseAndFlush();
            Environment.Exit(1359);
            return;
        } : null;

        // The message box is queued on the dispatcher instead of being shown inline, because
        // AppDomain and TaskScheduler events can fire on any thread. If the dispatcher resolved to
        // null, nothing is shown.
        Dispatcher.Value?.BeginInvoke(() => dialogService.MessageBox(header, message, onClosed));
    }

    static void LogError(string message, Exception ex)
    {
        // The doubled braces leave a literal {ErrorMessage} placeholder in the interpolated
        // template. Serilog then binds the message as a structured property, while the version and
        // OS text are baked into the template itself.
        Log.Logger.Error(ex, $"App {Constants.Application.Version} {RuntimeInformation.OSDescription} - unhandled exception: {{ErrorMessage}}", message);
    }

    public static LogEventLevel GetLogLevel(this IApplication application)
    {
        // Returns Verbose for every application. SetupLogging takes its minimum level from
        // application.LoggingLevel instead.
        return LogEventLevel.Verbose;
    }

    public static void SetupLogging(this IApplication application, IStorageLocator storageLocator, IAppConfigurationService appConfiguration)
    {
        // These static enricher fields are set before the logger is built, so every event can
        // carry the operating system and machine id.
        Pelberia.Infrastructure.Editor.Utilities.ApplicationInfoLogEnricher.OperatingSystem = application.SystemInfo.OperatingSystem;
        Pelberia.Infrastructure.Editor.Utilities.ApplicationInfoLogEnricher.MachineId = application.SystemInfo.MachineId;

        // The configuration is filled inside a lambda invoked at once on a fresh
        // LoggerConfiguration, and the logger it creates replaces the global Log.Logger.
        Log.Logger = new Func<LoggerConfiguration, LoggerConfiguration>(configuration =>
        {
            configuration
                .Enrich.WithProperty("Version", Constants.Application.Version)
                .Enrich.WithProperty("Application", Constants.Application.Name)
                .Enrich.With<SessionLogEnricher>()
                .Enrich.With<ExceptionAsyncStackLogEnricher>()
                .Enrich.With<ExceptionPropertiesEnricher>()
                .Enrich.With<ApplicationInfoLogEnricher>()
                .Enrich.FromLogContext()  //Adds catched contextual information (ex: MediaSyncJob)
                .Filter.With<Pelberia.Infrastructure.Editor.Utilities.ExceptionsThresholdLogFilter>()
                .Destructure.ByTransforming<MediaSyncJob>(j => new { j.Type, j.State, j.Error, j.Description })
                .Destructure.ByTransforming<OnlineMediaSyncJob>(j => new { j.Type, j.State, j.Error, j.Description, j.Uri });

            // ControlledBy ties the minimum level to the application's level switch, so changing
            // that switch later changes what gets logged without rebuilding the logger.
            configuration.MinimumLevel.ControlledBy(application.LoggingLevel);

            if (Debugger.IsAttached)
            {
                // The debug output sink exists only when a debugger was attached at setup time.
                configuration.WriteTo.Debug(
                    LogEventLevel.Verbose,
                    "[{Timestamp:HH:mm:ss} {Level:u3}] {Message:lj}{NewLine}{Exception}");
            }

            // Events at Information or above are sent over HTTP to the logging proxy and buffered
            // first in daily jsonl files under the logs folder. WebApiUrl is used as a format
            // string, with "logging-proxy" as its first argument. The positional values give no
            // buffer size limit, 31 retained buffer files, batches of up to 100 events and a
            // 30-second posting period.
            configuration.WriteTo.DurableHttp(
                $"{string.Format(appConfiguration.WebApiUrl, "logging-proxy")}/api/logging-proxy/editor",
                Path.Combine(storageLocator.Logs, "log-{Date}.jsonl"),
                null,
                31,
                100,
                TimeSpan.FromSeconds(30),
                new CustomLogstashHttpJsonFormatter(false, null, true, null, false, true),
                new LogstashBulkBatchFormatting(null),
                LogEventLevel.Information,
                new SynergyAuthenticatedHttpClient());

            // Local daily debug log at Verbose level: each file is capped at 5242880 bytes (5 MiB)
            // and 31 files are kept. Writes are buffered and flushed every 30 seconds, which is
            // why a final flush is needed on shutdown.
            configuration.WriteTo.RollingFile(
                pathFormat: Path.Combine(storageLocator.Logs, "log-debug-{Date}.txt"),
                restrictedToMinimumLevel: LogEventLevel.Verbose,
                outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level}] {Message}{NewLine}{Exception}",
                fileSizeLimitBytes: 5242880,
                retainedFileCountLimit: 31,
                buffered: true,
                flushToDiskInterval: TimeSpan.FromSeconds(30));

            return configuration;
        }).Invoke(new LoggerConfiguration()).CreateLogger();

        Pelberia.Data.Configuration.SetupLogger(new DataLoggerAdapter());
    }

    public static void SetupTelemetry(this IApplication application, IStorageLocator storageLocator)
    {
        // The resend store is created first because the meter and logging providers both take it,
        // and the trace provider is built on top of the logging provider.
        var resendService = OpenTelemetryHelper.SetupLocalStorageResiliency(storageLocator.Telemetry, new FileSystemHelper());

        var metricsProvider = OpenTelemetryHelper.SetupMeterProvider(resendService, application);
        var loggingProvider = OpenTelemetryHelper.SetupLoggingProvider(resendService, application);
        var traceProvider = OpenTelemetryHelper.SetupTracingProvider(loggingProvider, application);

        // Observability
        OpenTelemetryClient.Instance.InitAndStart(
            metricsProvider,
            traceProvider,
            loggingProvider,
            resendService,
            "app.start",
            Keys.Scopes.Analytics,
            OpenTelemetryHelper.GetAppBusinessVersion(),
            ActivityKind.Client,
            Keys.Scopes.Observability);
    }

    /// <summary>
    /// Last step before the application is disposed: telemetry and the buffered log sinks are
    /// flushed, since nothing writes them out after the process ends.
    /// </summary>
    public static void OnShutdown(this IApplication application)
    {
        Log.Logger.Information("Shutting down {Application}", Constants.Application.Name);
        OpenTelemetryClient.Instance.StopAndFlush();
        Log.CloseAndFlush();
    }

    /// <summary>
    /// Bridges ReactiveUI's exception observer to the type dispatch. OnError and OnNext are both
    /// treated as errors, and completion is ignored.
    /// </summary>
    class RxAppHandler : IObserver<Exception>
    {
        public void OnCompleted()
        {
        }

        public void OnError(Exception error)
        {
            HandleExceptionByType(error);
        }

        public void OnNext(Exception value)
        {
            HandleExceptionByType(value);
        }
    }
}
