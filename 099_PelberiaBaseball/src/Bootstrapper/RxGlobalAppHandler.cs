using System.Threading.Tasks;
using Serilog;

namespace Pelberia.Baseball.Bootstrapper;

/// <summary>
/// The handler ReactiveUI calls with an exception no pipeline handled (RxApp.DefaultExceptionHandler):
/// the exception is logged and handed to ProcessError, instead of being rethrown on the main
/// thread, which would end the app.
/// </summary>
public abstract class RxGlobalAppHandler : IObserver<Exception>
{
    public void OnNext(Exception value)
    {
        Log.Error(value, "Unhandled exception in a reactive pipeline.");
        _ = HandleAsync(value);
    }

    public void OnError(Exception error) => OnNext(error);

    public void OnCompleted() { }

    protected abstract Task ProcessError(Exception exception, string errMsg);

    private async Task HandleAsync(Exception exception)
    {
        try
        {
            await ProcessError(exception, exception.GetBaseException().Message);
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "Failed to process an unhandled exception.");
        }
    }
}
