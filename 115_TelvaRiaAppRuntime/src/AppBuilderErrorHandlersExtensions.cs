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

            b.AfterSetup(_ =>
            {
                var inner = AvaloniaLocator.CurrentMutable.GetService<IPlatformThreadingInterface>();

                // Binding the wrapper replaces the platform threading service, so the dispatcher
                // loop, timers and signals all pass through the handlers below.
                AvaloniaLocator.CurrentMutable.Bind<IPlatformThreadingInterface>()
                    .ToConstant(new UnhandledExceptionThreadingInterface(inner));
                try
                {
                    // UpdateServices is non-public and found by name; if it is absent or renamed,
                    // GetMethod returns null and Invoke throws, which is caught and logged so
                    // startup continues without the wrapper taking effect.
                    Dispatcher.UIThread.GetType().GetMethod("UpdateServices", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Dispatcher.UIThread, null);
                }
                catch (Exception ex)
                {
                    LogUnhandledError(ex);
                }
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
                    // The wrapper message alone rarely says much, so the first inner message is
                    // added; a null inner message joins as an empty line.
                    errMsg = string.Join("\n", [targetExc.Message, targetExc.InnerException?.Message]);
                }
                else if(value is AggregateException aggregateExc)
                {
                    // Flattening unwraps nested aggregates; at most three messages are shown to
                    // keep the box short, while the full exception is logged above.
                    errMsg = string.Join("\n", aggregateExc.Flatten().InnerExceptions.Take(3).Select(__ => __.Message));
                }

                Dispatcher.UIThread.InvokeAsync(() =>
                {
                    if (Application.Current.MainWindow() is { } window)
                    {
                        // A window still holding mouse capture would keep receiving input meant
                        // for the message box, so capture is released first.
                        if (window.PlatformImpl.MouseDevice.Captured is {})
                        {
                            window.PlatformImpl.MouseDevice.Capture(null);
                        }
                    }

                    _messageBoxService.Value.ShowMessage("Unhandled error", "An error occurred:\n" + errMsg + "\nAll details have been logged.", MessageButtons.Ok);
                }, DispatcherPriority.Normal);
            }

            /// <summary>
            /// Resolved on first use, because the container may not be ready when this handler is
            /// installed.
            /// </summary>
            readonly Lazy<IMessageBoxService> _messageBoxService = new(() =>
                AppContainer.Current.GetInstance<IMessageBoxService>()
            );
        }

        static void TaskSchedulerUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            // Unobserved task errors go through the same handler as reactive errors, so they are
            // both logged and shown to the user.
            RxApp.DefaultExceptionHandler.OnNext(e.Exception);
        }

        static void CurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject need not be an Exception, so other values are wrapped to keep
            // logging typed.
            var ex = e.ExceptionObject as Exception ?? new UnhandledErrorException(e.ExceptionObject?.ToString() ?? "Unknown error");
            
            // A terminating error is logged as fatal and shows no message box.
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


        class UnhandledExceptionThreadingInterface : IPlatformThreadingInterface
        {
            IPlatformThreadingInterface _inner;

            public UnhandledExceptionThreadingInterface(IPlatformThreadingInterface inner)
            {
                _inner = inner;
                _inner.Signaled += _inner_Signaled;
            }

            public bool CurrentThreadIsLoopThread => _inner.CurrentThreadIsLoopThread;
            public event Action<DispatcherPriority?>? Signaled;

            public void RunLoop(CancellationToken cancellationToken)
            {
                // An exception escaping the inner loop would end the UI loop; reporting it and
                // re-entering keeps the application running. Only a normal return from the inner
                // loop leaves this loop.
                while (true)
                {
                    try
                    {
                        _inner.RunLoop(cancellationToken);
                    }
                    catch (Exception ex)
                    {
                        RxApp.DefaultExceptionHandler.OnNext(ex);
                        continue;
                    }

                    break;
                }
            }

            public void Signal(DispatcherPriority priority) => _inner.Signal(priority);

            public IDisposable StartTimer(DispatcherPriority priority, TimeSpan interval, Action tick)
                => _inner.StartTimer(priority, interval, () =>
                {
                    try
                    {
                        tick();
                    }
                    catch (Exception ex)
                    {
                        RxApp.DefaultExceptionHandler.OnNext(ex);
                    }
                });

            void _inner_Signaled(DispatcherPriority? obj)
            {
                if(Signaled is not null)
                {
                    // Each subscriber runs on its own so one throwing handler neither stops the
                    // rest nor escapes into the platform signal path.
                    foreach(Delegate d in Signaled.GetInvocationList())
                    {
                        try
                        {
                            d.DynamicInvoke(obj);
                        }
                        catch(Exception ex)
                        {
                            RxApp.DefaultExceptionHandler.OnNext(ex);
                        }
                    }
                }
            }
        }
    }
}
