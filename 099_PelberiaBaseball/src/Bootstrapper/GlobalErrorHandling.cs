using System.Reactive;
using System.Threading.Tasks;
using Avalonia;
using ReactiveUI;
using Serilog;

namespace Pelberia.Baseball.Bootstrapper;

public static class GlobalErrorHandling
{
    /// <summary>
    /// After setup: exceptions that end the process and unobserved task exceptions are logged,
    /// and ReactiveUI's unhandled pipeline exceptions are logged instead of rethrown (a later step
    /// may set its own handler in place of that one).
    /// </summary>
    public static AppBuilder InitGlobalErrorHandlingToRxApp(this AppBuilder b)
    {
        return b.AfterSetup(_ =>
        {
            AppDomain.CurrentDomain.UnhandledException += (_, e) =>
                Log.Fatal(e.ExceptionObject as Exception, "Unhandled exception; terminating: {IsTerminating}.", e.IsTerminating);

            TaskScheduler.UnobservedTaskException += (_, e) =>
            {
                Log.Error(e.Exception, "Unobserved task exception.");
                e.SetObserved();
            };

            RxApp.DefaultExceptionHandler = Observer.Create<Exception>(ex => Log.Error(ex, "Unhandled exception in a reactive pipeline."));
        });
    }
}
