/*
 * Wraps UI-facing operations in error handling: exceptions are written to the static Serilog
 * logger, and the user sees an "Error" dialog with an OK button through the extended message-box
 * service. Both API-call wrappers go through one private generic core. The Task-returning overload
 * reaches that core through a lambda that returns null. The file and OperationResult helpers
 * follow the same log-then-show pattern, and each awaits the dialog task before returning.
 */
using Pelberia;
using TelvaRia.Data;
using System.Net.Http;
using Serilog;
using Pelberia.Common;
using Pelberia.Common.Services;
using TelvaRia.Model;
using System.Text;

namespace TelvaRia.Core.Extensions;

public static class MessageBoxServiceExtensions
{
    /// <summary>
    /// The same string is both the Serilog message template and the dialog text, so {Name} braces
    /// in it are read as log properties in the log but shown literally to the user.
    /// </summary>
    public static async Task LogErrorAndNotify(this IMessageBoxService messageBoxService, Exception exception,
        string messageTemplate)
    {
        Log.Error(exception, messageTemplate);
        await messageBoxService.ShowMessage("Error", messageTemplate, MessageButtons.OK);
    }

    public static async Task LogErrorAndNotify(this IMessageBoxService messageBoxService,
        IEnumerable<Exception> exceptions, string messageTemplate)
    {
        // Each exception gets its own log entry under the same template, but only one dialog
        // follows. An empty sequence logs nothing and still shows the dialog.
        foreach (var ex in exceptions)
            Log.Error(ex, messageTemplate);
        await messageBoxService.ShowMessage("Error", messageTemplate, MessageButtons.OK);
    }

    public static Task<T> ExecuteAndHandleApiErrors<T>(this IMessageBoxService messageBoxService,
        Func<Task<T>> callbackWithApiCall, string requestFailedMessage, string timeoutMessage, string badDataMessage)
    {
        // This overload is not async, so a null service throws at the call itself rather than
        // inside the returned task.
        if (messageBoxService == null)
            throw new ArgumentNullException(nameof(messageBoxService));

        return ExecuteAndHandleApiErrorsBase(messageBoxService, callbackWithApiCall, requestFailedMessage, timeoutMessage, badDataMessage);
    }

    public static async Task ExecuteAndHandleApiErrors(this IMessageBoxService messageBoxService,
        Func<Task> apiCall, string requestFailedMessage, string timeoutMessage, string badDataMessage)
    {
        if (messageBoxService == null)
            throw new ArgumentNullException(nameof(messageBoxService));

        // Adapts the void call to the generic core by returning a null that is discarded.
        await ExecuteAndHandleApiErrorsBase<object?>(messageBoxService,
            async () => { await apiCall(); return null; },
            requestFailedMessage, timeoutMessage, badDataMessage);
    }

    /// <summary>
    /// Execute and log possible errors.
    /// </summary>
    /// <param name="messageBoxService">Logs depending by exception.</param>
    /// <param name="callbackWithFileAccess">Code that manipulate with file.</param>
    /// <param name="fileErrorMessage">Message for file access exceptions.</param>
    /// <param name="genericErrorMessage">Message for other exceptions.</param>
    /// <returns>True if operation successfully done.</returns>
    public static async Task<bool> ExecuteAndHandleFileErrors(this IMessageBoxService messageBoxService,
        Action callbackWithFileAccess, string fileErrorMessage, string genericErrorMessage)
    {
        if (messageBoxService == null)
            throw new ArgumentNullException(nameof(messageBoxService));

        try
        {
            // The callback runs synchronously, and true is returned only if it finishes without
            // throwing.
            callbackWithFileAccess();
            return true;
        }
        catch (IOException)
        {
            // File-access failures are shown to the user but not logged, unlike the generic branch
            // below.
            await messageBoxService.ShowMessage("Error", fileErrorMessage, MessageButtons.OK);
            return false;
        }
        catch (UnauthorizedAccessException)
        {
            await messageBoxService.ShowMessage("Error", fileErrorMessage, MessageButtons.OK);
            return false;
        }
        catch (Exception ex)
        {
            Log.Error(ex, genericErrorMessage);
            await messageBoxService.ShowMessage("Error", genericErrorMessage, MessageButtons.OK);
            return false;
        }
    }

    public static async Task LogErrorsAndNotifyIfAny(this IMessageBoxService messageBoxService,
        params OperationResult[] result)
    {
        // An empty array satisfies All, so nothing is logged or shown.
        if (result.All(r => r.Success))
            return;

        var errorResults = result.Where(r => !r.Success).ToArray();

        var messageBuilder = new StringBuilder();
        errorResults.DoNow((i, singleResult) =>
        {
            messageBuilder.AppendLine(singleResult.ErrorMessage);

            if (i < errorResults.Length)
                messageBuilder.AppendLine();
        });
        // Every failed result needs a non-null Exception, because AggregateException rejects null
        // inner exceptions. All failures then go into one log entry whose template is the joined
        // messages.
        var aggregateException = new AggregateException(errorResults.Select(r => r.Exception).ToArray());

        await messageBoxService.LogErrorAndNotify(aggregateException, messageBuilder.ToString());
    }

    private static async Task<T> ExecuteAndHandleApiErrorsBase<T>(IMessageBoxService messageBoxService,
        Func<Task<T>> apiCall, string requestFailedMessage, string timeoutMessage, string badDataMessage)
    {
        try
        {
            // Only timeouts, BadDataException and HttpRequestException are caught here; any other
            // exception propagates to the caller unchanged.
            return await apiCall();
        }
        catch (TimeoutException e)
        {
            await messageBoxService.LogErrorAndNotify(e, timeoutMessage);
        }
        catch (BadDataException e)
        {
            await messageBoxService.LogErrorAndNotify(e, badDataMessage);
        }
        catch (HttpRequestException e)
        {
            await messageBoxService.LogErrorAndNotify(e, requestFailedMessage);
        }

        // After a handled failure the caller gets default(T), such as null for reference types or
        // 0 for int. That cannot be told apart from a real result with the same value.
        return default!;
    }
}
