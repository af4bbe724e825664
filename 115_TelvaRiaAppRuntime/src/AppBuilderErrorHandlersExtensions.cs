/*
 * Installs process-wide error handlers on an Avalonia app builder so that failures from the app
 * domain, unobserved tasks, ReactiveUI pipelines and the UI dispatcher are logged through Serilog.
 * Unobserved-task and dispatcher exceptions are forwarded to whatever
 * RxApp.DefaultExceptionHandler holds, which is set here to RxAppHandler. That handler logs the
 * exception, then posts a message box with a shortened message onto the UI thread. App-domain
 * exceptions are only logged, as fatal when the runtime is terminating.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Platform;
using Avalonia.Threading;
using ReactiveUI;
using Serilog;
using TelvaRia.App;
using Pelberia.Common;
using Pelberia.Common.Services;

namespace TelvaRia.AppRuntime
{
    public static class AppBuilderErrorHandlersExtensions
    {
        public static AppBuilder SetupGlobalErrorHandlers(this AppBuilder b)
        {
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainUnhandledException;

            TaskScheduler.UnobservedTaskException += TaskSchedulerUnobservedTaskException;

            RxApp.DefaultExceptionHandler = new RxAppHandler();

            // Runs only after the builder's setup step, so the UI dispatcher is hooked once the
            // platform is set up.
            b.AfterSetup(_ =>
            {
                // Exceptions escaping dispatcher callbacks (the UI loop, timers, posted work) go
                // through the handlers below and are marked handled, so the UI loop keeps running.
                Dispatcher.UIThread.UnhandledException += (_, e) =>
                {
                    RxApp.DefaultExceptionHandler.OnNext(e.Exception);
                    e.Handled = true;
                };
            });

            return b;
        }

        class RxAppHandler : IObserver<Exception>
        {
            public void OnCompleted()
            {
            }

            public void OnError(Exception error)
            {
                LogUnhandledError(error);
            }

            public void OnNext(Exception value)
            {
                LogUnhandledError(value);

                var errMsg = value.Message;

                if (value is TargetInvocationException targetExc)
                {
                    // Outer and inner messages go on separate lines; with no inner exception the
                    // null joins as empty, leaving a trailing newline.
                    errMsg = string.Join("\n", [targetExc.Message, targetExc.InnerException?.Message]);
                }
                else if(value is AggregateException aggregateExc)
                {
                    // Flatten unwraps nested aggregates first; with five failed tasks only the
                    // first three messages are shown.
                    errMsg = string.Join("\n", aggregateExc.Flatten().InnerExceptions.Take(3).Select(__ => __.Message));
                }

                // Not awaited, because OnNext may run on a background thread such as the finalizer
                // raising unobserved task errors.
                Dispatcher.UIThread.InvokeAsync(() =>
                {
                    // Avalonia 11 keeps pointer capture per pointer (released when the button is
                    // released), so there is no window-wide mouse capture to release here.
                    _messageBoxService.Value.ShowMessage("Unhandled error", "An error occurred:\n" + errMsg + "\nAll details have been logged.", MessageButtons.OK);
                }, DispatcherPriority.Normal);
            }

            /// <summary>
            /// Resolved from AppContainer.Current only when the first message box is shown, not
            /// when the handler is created during builder configuration.
            /// </summary>
            readonly Lazy<IMessageBoxService> _messageBoxService = new(() =>
                AppContainer.Current.GetInstance<IMessageBoxService>()
            );
        }

        static void TaskSchedulerUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            RxApp.DefaultExceptionHandler.OnNext(e.Exception);
        }

        static void CurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject need not be an Exception, so it is wrapped using its text, or
            // "Unknown error" when null.
            var ex = e.ExceptionObject as Exception ?? new UnhandledErrorException(e.ExceptionObject?.ToString() ?? "Unknown error");
            
            if(e.IsTerminating)
            {
                Log.Fatal(ex, "Application crash.");
            }
            else
            {
                LogUnhandledError(ex);
            }
        }

        static void LogUnhandledError(Exception exception)
        {
            Log.Error(exception, "Unhandled exception.");
        }

    }
}
