/*
 * Routes unhandled exceptions from four sources into Serilog: the AppDomain, unobserved tasks,
 * ReactiveUI pipelines and the Avalonia UI dispatcher. The task, ReactiveUI and dispatcher sources
 * all pass through RxAppHandler via RxApp.DefaultExceptionHandler.OnNext, which logs the exception
 * and then shows an error box on the UI thread; the AppDomain path only logs.
 * SetupGlobalErrorHandlers must run on the builder before setup, because the dispatcher hook is
 * attached in an AfterSetup callback.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Platform;
using Avalonia.Threading;
using ReactiveUI;
using Serilog;
using Splat;
using Pelberia.Common.Services;
using Pelberia.VideoExpress.Core.Resources;
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.VideoExpress
{
    public static class AppBuilderErrorHandlersExtensions
    {
        public static AppBuilder SetupGlobalErrorHandlers(this AppBuilder b)
        {
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainUnhandledException;
            TaskScheduler.UnobservedTaskException += TaskSchedulerUnobservedTaskException;

            RxApp.DefaultExceptionHandler = new RxAppHandler();

            b.AfterSetup(_ =>
            {
                // Exceptions from dispatcher jobs, timers and the run loop are reported instead of
                // ending the loop.
                Dispatcher.UIThread.UnhandledException += (_, e) =>
                {
                    RxApp.DefaultExceptionHandler.OnNext(e.Exception);
                    e.Handled = true;
                };
            });
            return b;
        }

        private static void TaskSchedulerUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            RxApp.DefaultExceptionHandler.OnNext(e.Exception);
        }

        private static void CurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // A thrown non-Exception object is wrapped; when ExceptionObject is null, the
            // interpolation yields the message "Unknown error: ".
            if (!(e.ExceptionObject is Exception exception))
                exception = new UnhandledErrorException(e.ExceptionObject?.ToString() ?? $"Unknown error: {e.ExceptionObject}");
            
            // When the process is terminating the entry is logged at Fatal, otherwise at Error.
            LogUnhandledError(exception, e.IsTerminating);
        }

        private static void LogUnhandledError(Exception exception, bool fatal = false)
        {
            Log.Write(
                fatal ? Serilog.Events.LogEventLevel.Fatal : Serilog.Events.LogEventLevel.Error,
                exception,
                "@{Time} Caught error: {Message}.", DateTime.Now, exception.ToString());
        }

        private class RxAppHandler : IObserver<Exception>
        {
            /// <summary>
            /// Lazy, so the notification service is resolved on the first error rather than when
            /// this handler is constructed, which is before services are registered.
            /// </summary>
            private readonly Lazy<INotificationService> _messageBoxService = new Lazy<INotificationService>(() => Locator.Current.GetService<INotificationService>());
            public void OnCompleted()
            {
                // NOP
            }

            public void OnError(Exception error)
            {
                LogUnhandledError(error);
            }

            public void OnNext(Exception value)
            {
                LogUnhandledError(value);

                // Lists the exception followed by whatever GetInnerExceptions returns, skips
                // AggregateException wrappers and keeps at most 5; an AggregateException wrapping
                // one IOException shows only the "IOException: message" line.
                var inner = new[] { value }.Concat(value.GetInnerExceptions()).Where(ex => !(ex is AggregateException))
                    .Take(5);
                var errMessage = Master.Error_GenericError + Environment.NewLine + Environment.NewLine +
                                 string.Join(Environment.NewLine, inner.Select(e => e.GetType().Name + ": " + e.Message));

                // Not awaited: OnNext returns without waiting for the message box, and the box is
                // marshalled to the UI thread whichever thread raised the error.
                Dispatcher.UIThread.InvokeAsync(() =>
                {
                    _messageBoxService.Value.ShowMessage(errMessage, Master.Error, MessageButtons.OK, MessageIcon.Error);
                }, DispatcherPriority.Normal);
            }
        }
    }
}
