/*
 * Extension methods give any IApplication its process-wide error handling, logging and telemetry
 * setup. RegisterExceptionHandling hooks the app's OnUnhandledException event, the AppDomain,
 * unobserved task exceptions and ReactiveUI's default handler, and each of these paths ends in
 * HandleExceptionByType, which picks a Handle overload by exception type. Every handler logs
 * through LogError. The known service, data and offline errors can also show a message box queued
 * through the lazily resolved IDispatcher, and local-database failures use a blocking dialog that
 * ends the process when closed. SetupLogging builds the global Serilog logger with enrichers, an
 * HTTP sink and a rolling debug file, and SetupTelemetry starts the OpenTelemetry client.
 */
using System;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading.Tasks;
using ReactiveUI;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Pelberia.Client;
using Pelberia.Data;
using Pelberia.Data.Composition;
using Pelberia.Data.Local;
using Pelberia.Data.Web;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.LiveCapture;
using Pelberia.Client.Media;
using Pelberia.Client.Media.Interfaces;
using Pelberia.Client.Telemetry;
using Pelberia.Editor.Avalonia;
using Pelberia.Editor.ViewModel;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Resources;
using Pelberia.Infrastructure.Editor.Utilities;
using Pelberia.Infrastructure.Logger.Serilog;
using Constants = Pelberia.Editor.Model.Constants;

namespace Pelberia.Editor
{
    public static class IApplicationExtensions
    {
        /// <summary>
        /// Resolved on first use rather than at class load, so the container only has to be ready
        /// when the first dialog is shown; the result is cached for all later calls.
        /// </summary>
        private static readonly Lazy<IDispatcher> Dispatcher = new(() => DependencyResolver.Get<IDispatcher>());

        public static void RegisterExceptionHandling(this IApplication app)
        {
            app.OnUnhandledException += HandleExceptionByType;

            AppDomain.CurrentDomain.UnhandledException += AppDomainOnUnhandledException;

            TaskScheduler.UnobservedTaskException += TaskSchedulerOnUnobservedTaskException;

            // ReactiveUI passes its unhandled exceptions to OnNext of this observer, so they take
            // the same type-based path as the others.
            RxApp.DefaultExceptionHandler = app.GetExceptionHandler();
        }

        /// <summary>
        /// Ignores app and returns a new RxAppHandler on each call; the handler holds no state.
        /// </summary>
        public static IObserver<Exception> GetExceptionHandler(this IApplication app)
        {
            return new RxAppHandler();
        }

        [HandleProcessCorruptedStateExceptions]
        [SecurityCritical]
        private static void AppDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject need not be an Exception, so other objects are wrapped with their
            // ToString text, or "Unknown error" when null. This means the code below always has a
            // non-null Exception.
            var ex = e.ExceptionObject as Exception ?? new UnhandledErrorException(e.ExceptionObject?.ToString() ?? "Unknown error");

            // A terminating crash is logged as fatal and the logger flushed, with no dialog;
            // non-terminating ones go through the type-based handlers.
            if (e.IsTerminating)
            {
                Log.Logger.Fatal(ex, "Application crash.");
                Log.CloseAndFlush();
            }
            else
            {
                HandleExceptionByType(ex);
            }
        }

        private static void TaskSchedulerOnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            // Flatten unwraps nested AggregateExceptions, so each leaf exception is handled once
            // before the whole aggregate is logged as one error.
            foreach(var innerEx in e.Exception.Flatten().InnerExceptions)
            {
                HandleExceptionByType(innerEx);
            }

            Log.Logger.Error(e.Exception, "Task exception");
        }

        private static void HandleExceptionByType(Exception ex)
        {
            // Cases are tested from top to bottom and the first matching type wins, so a type
            // deriving from one listed earlier gets the earlier handler. AggregateException
            // recurses into its inner exceptions, null is ignored, and anything unlisted goes to
            // the generic handler that only logs.
            switch (ex)
            {
                case NotAuthorizedException authEx:
                    {
                        Handle(authEx);
                        break;
                    }
                case PelberiaWebServiceException webEx:
                    {
                        Handle(webEx);
                        break;
                    }
                case LocalDbException localDbEx:
                    {
                        Handle(localDbEx);
                        break;
                    }
                case NotSupportedInOfflineModeException offEx:
                    {
                        Handle(offEx);
                        break;
                    }
                case ReportableException ex2:
                    {
                        Handle(ex2);
                        break;
                    }
                case ReportableDataException ex3:
                    {
                        Handle(ex3);
                        break;
                    }
                case AggregateException multiEx:
                {
                    Handle(multiEx);
                    break;
                }
                case null:
                {
                    break;
                }                  
                default:
                    {
                        Handle(ex);
                        break;
                    }
            }
        }

        private static void Handle(AggregateException ex)
        {
            // Each inner exception goes back through the switch, so nested aggregates are
            // unwrapped at every depth.
            foreach (var innerEx in ex.InnerExceptions)
            {
                HandleExceptionByType(innerEx);
            }
        }

        private static void Handle(Exception ex)
        {
            Exception errorException = ex;
            // Unknown exceptions get a generic message that is logged only; no dialog is shown.
            var message = $"{Strings.UnexpectedErrorMessage} {Strings.PersistentProblemMessage}";
            LogError(message, errorException);
        }

        private static void Handle(NotAuthorizedException ex)
        {
            var header = Strings.ServiceErrorTitle;
            // Prefers the inner exception's message; when there is no inner exception, or its
            // message is null or empty, it falls back to the combined authentication-failed text.
            var message = string.IsNullOrEmpty(ex.InnerException?.Message) ?
                $"{Strings.NotConnectedAuthenticationFailedMessage} {Strings.AuthenticationFailedMessage}" : ex.InnerException.Message;

            LogError(message, ex);
            ShowError(header, message);
        }

        private static void Handle(PelberiaWebServiceException ex)
        {
            var header = Strings.ServiceErrorTitle;
            var message = $"{Strings.ServiceErrorMessage} {Strings.CheckNetworkAndRefreshMessage}";

            LogError(message, ex);
            ShowError(header, message);
        }

        private static void Handle(LocalDbException localDbEx)
        {
            var title = Strings.DataServiceError;
            // Appended to every dialog text below.
            var subMessage = "If you see this message again upon reopening or need further assistance please contact Pelberia Support at 1-800-555-0100(ext. 1)";
            LogError(localDbEx.Message, localDbEx);

            // These are independent ifs that look at the exception and one level of
            // InnerException, so one exception can raise more than one dialog, and a
            // LocalDbException matching none of them is only logged. Every dialog here is
            // blocking, so closing it exits the process.
            if (localDbEx is NoSpaceAvailableLocalDbException || localDbEx.InnerException is NoSpaceAvailableLocalDbException)
            {
                ShowError(title, "The Editor cannot save to the local hard drive due to lack of space. Please free space on your disk or configure your folder/store to another drive. " + subMessage, true);
            }

            if (localDbEx is CorruptedLocalDbException || localDbEx.InnerException is CorruptedLocalDbException)
            {
                ShowError(title, "The Editor cannot read from the Offline Database. Please try closing the Editor and deleting your Offline folder, and then reopening. " + subMessage, true);
            }

            if (localDbEx is DatabaseAlreadyInUseException || localDbEx.InnerException is DatabaseAlreadyInUseException)
            {
                ShowError(title, "The Offline Database is already in use by another instance of the application. Please close all other running application instances and restart to correctly initialize it. " + subMessage, true);
            }

            if (localDbEx is UnauthorizedAccessLocalDbException || localDbEx.InnerException is UnauthorizedAccessLocalDbException)
            {
                ShowError(title, "Local storage is not accessible. Please change access rights or configure store to another drive/folder. " + subMessage, true);
            }
            if (localDbEx is IOErrorLocalDbException || localDbEx.InnerException is IOErrorLocalDbException)
            {
                ShowError(title, "The Editor cannot read from the Offline Database. Please try closing the Editor and then reopening. " + subMessage, true);
            }
        }

        private static void Handle(NotSupportedInOfflineModeException ex)
        {
            var header = Strings.ServiceErrorTitle;
            // The ?? guards against a Message override that returns null, so the dialog gets an
            // empty string instead.
            var message = ex.Message ?? "";

            LogError(message, ex);
            ShowError(header, message);
        }

        private static void Handle(ReportableException ex)
        {
            var header = Strings.ServiceErrorTitle;
            var message = ex.Message ?? "";

            LogError(message, ex);
            ShowError(header, message);
        }

        private static void Handle(ReportableDataException ex)
        {
            var header = Strings.ServiceErrorTitle;
            var message = ex.Message ?? "";

            LogError(message, ex);
            ShowError(header, message);
        }

        private static void ShowError(string header, string message, bool blocking = false)
        {
            // Resolved on the calling thread; only the MessageBox call itself is queued on the
            // dispatcher.
            var dialogService = DependencyResolver.Get<IDialogService>();

            // For blocking errors the close callback logs a fatal line, flushes the log and exits
            // with a fixed non-zero code, whatever value the dialog returns; non-blocking dialogs
            // get no callback.
            Action<int?> onClosed = blocking ? (_ =>
            {
                Log.Fatal("Blocking error - exiting application");
                Log.CloseAndFlush();
                Environment.Exit(1359);
            }) : null;

            // BeginInvoke queues the dialog without waiting, so the handler returns before it
            // appears. If the dispatcher resolves to null, the error stays logged but no dialog is
            // shown.
            Dispatcher.Value?.BeginInvoke(() =>
            {
                dialogService.MessageBox(header, message, onClosed);
            });
        }

        private static void LogError(string message, Exception ex)
        {
            // Interpolation fills in the version and OS description, while the doubled braces
            // survive as a literal {ErrorMessage} placeholder. Serilog therefore records message
            // as a structured property rather than building it into the template.
            Log.Logger.Error(ex,
                $"App {Constants.Application.Version} {RuntimeInformation.OSDescription} - unhandled exception: {{ErrorMessage}}", message);
        }

        public static void SetupTelemetry(this IApplication application, IStorageLocator storageLocator)
        {
            // The local storage resiliency service under the telemetry folder feeds both the meter
            // and tracing providers and is also passed to the client.
            var rsiltServcie = OpenTelemetryHelper.SetupLocalStorageResiliency(storageLocator.Telemetry, new FileSystemHelper());
            var meterProvider = OpenTelemetryHelper.SetupMeterProvider(rsiltServcie);
            var traceProvider = OpenTelemetryHelper.SetupTracingProvider(rsiltServcie);
            var env = System.Configuration.ConfigurationManager.AppSettings["AppConfig.Environment"];
            // The environment setting picks the service name: "staging" gives
            // editor-client-staging, while a missing or empty value gives editor-client-prod.
            var serviceName = $"editor-client-{(string.IsNullOrEmpty(env) ? "prod" : env)}";
            OpenTelemetryClient.Instance.InitAndStart(meterProvider, traceProvider, rsiltServcie, "app.start", serviceName, "1.0");
        }

        public static LogEventLevel GetLogLevel(this IApplication application)
        {
            // Returns Verbose no matter which application is passed; AvaloniaApp builds its
            // LoggingLevel switch from this value.
            return LogEventLevel.Verbose;
        }

        public static void SetupLogging(this IApplication application, IStorageLocator storageLocator, IAppConfigurationService appConfiguration)
        {
            // These static values are set before the logger is built, so the enricher can stamp
            // them on every event.
            ApplicationInfoLogEnricher.OperatingSystem = application.SystemInfo.OperatingSystem;
            ApplicationInfoLogEnricher.MachineId = application.SystemInfo.MachineId;

            // Version and Application are added as fixed properties on every event, and the two
            // job types are destructured to a few chosen properties instead of their whole object.
            var config = new LoggerConfiguration()
                .Enrich.WithProperty("Version", Constants.Application.Version)
                .Enrich.WithProperty("Application", Constants.Application.Name)
                .Enrich.With<SessionLogEnricher>()
                .Enrich.With<ExceptionAsyncStackLogEnricher>()
                .Enrich.With<ExceptionPropertiesEnricher>()
                .Enrich.With<ApplicationInfoLogEnricher>()
                .Enrich.FromLogContext()
                .Filter.With<ExceptionsThresholdLogFilter>()
                .Destructure.ByTransforming<MediaSyncJob>(j => new { j.Type, j.State, j.Error, j.Description })
                .Destructure.ByTransforming<OnlineMediaSyncJob>(j => new { j.Type, j.State, j.Error, j.Description, j.Uri});

            // The switch is read for each event, so changing application.LoggingLevel later moves
            // the minimum level without rebuilding the logger; per-sink minimums still apply on
            // top of it.
            config.MinimumLevel.ControlledBy(application.LoggingLevel);

            // Debug output is added only if a debugger is attached at the moment the logger is set
            // up.
            if (System.Diagnostics.Debugger.IsAttached)
            {
                config.WriteTo.Debug(LogEventLevel.Verbose);
            }

            // WebApiUrl is a format string that receives "logging-proxy" as its argument. Events
            // at Information or above are buffered in dated JSONL files under the logs folder, at
            // most 31 such files are kept, and batches of up to 100 events are posted every 30
            // seconds with an authenticated client.
            config.WriteTo.DurableHttp(
                requestUri:
                    $"{string.Format(appConfiguration.WebApiUrl, "logging-proxy")}/api/logging-proxy/editor",
                bufferPathFormat: Path.Combine(storageLocator.Logs, "log-{Date}.jsonl"),
                retainedBufferFileCountLimit: 31,
                batchPostingLimit: 100,
                period: TimeSpan.FromSeconds(30),
                textFormatter: new CustomLogstashHttpJsonFormatter(includeScopes:true),
                batchFormatter: new Pelberia.Infrastructure.Logger.Serilog.LogstashBulkBatchFormatting(),
                restrictedToMinimumLevel: LogEventLevel.Information,
                httpClient: new PelberiaAuthenticatedHttpClient());

            // Verbose text log rolling by date, with each file capped at 5 MB (5 * 1024 * 1024 =
            // 5,242,880 bytes). Writes are buffered and reach disk on the 30-second flush interval
            // or when Log.CloseAndFlush runs.
            config.WriteTo.RollingFile(Path.Combine(storageLocator.Logs, "log-debug-{Date}.txt"), LogEventLevel.Verbose,
                outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level}] {Message}{NewLine}{Exception}",
                fileSizeLimitBytes: 5 * 1024 * 1024,
                buffered: true,
                flushToDiskInterval: TimeSpan.FromSeconds(30));

            // The global logger is replaced only after all sinks are configured; anything logged
            // before this line goes to the previous Log.Logger.
            Log.Logger = config.CreateLogger();

            // The data layer gets its logger adapter only after the global logger exists.
            Configuration.SetupLogger(new DataLoggerAdapter());
        }

        /// <summary>
        /// Sends both OnNext values and OnError errors to HandleExceptionByType; completion is
        /// ignored.
        /// </summary>
        private class RxAppHandler : IObserver<Exception>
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
}
