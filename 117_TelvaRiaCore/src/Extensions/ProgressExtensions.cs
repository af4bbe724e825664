using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using TelvaRia.Core.StateProviders;
using TelvaRia.Model.Extensions;
using Pelberia.Common;

namespace TelvaRia.Core.Extensions;

public static class ProgressExtensions
{
    /// <summary>
    /// Each call gets a fresh operation id, so progress runs that overlap stay apart. Disposing the
    /// returned token is what sends the matching end message.
    /// </summary>
    public static ProgressOperationToken SetProgress(this IStateMessage<ProgressMessageBase> progressStateFlag,
        string message)
    {
        var operationId = Guid.NewGuid();
        // The end callback is set up before the start message goes out, and both use the same id.
        var operationToken = new ProgressOperationToken(operationId,
            () => progressStateFlag.Send(new EndProgressMessage(operationId)));

        progressStateFlag.Send(new StartProgressMessage(message, operationId));

        return operationToken;
    }

    public static void UpdateProgress(this IStateMessage<ProgressMessageBase> progressStateFlag,
        ProgressOperationToken operationToken, string message)
    {
        progressStateFlag.Send(new UpdateProgressMessage(message, operationToken.OperationId));
    }

    /// <summary>
    /// Sets up sync between global progress state and busy flags in UI. When progress state in global progress holder changes, corresponding
    /// busy flags appear or disappear in UI - interacting with which sets expected progress state.
    /// By setting up this subscription, the sequence begins and works.
    /// This handles such logic, because views know about appropriate busy flags, but only ViewModels know about progress states in global holder.
    /// </summary>
    /// <param name="makeBusyCallback">
    /// Callback that should open "Busy" view with UI. This view should contain something like "Processing...". This view is a container for content.
    /// </param>
    /// <param name="changeBusyContentCallback">
    /// Callback that should change content in "Busy" view. For example, before it should show "Processing..." message, but now we have a good message that we are processing some action.
    /// </param>
    public static IDisposable SetupBusyFlagSyncSubscription(
        this IGlobalProgressStateHolder globalProgressStateHolder, IApplicationStateProvider appStateProvider,
        Func<string, object[], IDisposable> makeBusyCallback,
        Action<string, object[]> changeBusyContentCallback)
    {
        IDisposable? makeBusySubscription = null;

        // Re-checks whenever progress changes or the current view changes. StartWith makes both
        // streams fire at once, so the state is applied as soon as the subscription starts.
        var subscription = Observable.Merge(
                globalProgressStateHolder.ProgressUpdated.StartWith(Unit.Default),
                appStateProvider.CurrentView.AsObservable(globalProgressStateHolder!, true)
                    .Select(_ => Unit.Default)
                    .StartWith(Unit.Default)
            )
            .WithLatestFrom(appStateProvider.CurrentView.AsObservable(globalProgressStateHolder!, true),
                (_, currentViewName) => currentViewName)
            .Select(currentViewName => currentViewName.GetCurrentComponent())
            .SafeSubscribe(component =>
            {
                // Only one busy view is open at a time: while in progress its content is updated,
                // otherwise it is closed and cleared.
                if (globalProgressStateHolder.GetIsInProgress(component))
                {
                    var message = globalProgressStateHolder.GetProgressMessage(component);

                    // already opened
                    if (makeBusySubscription is not null)
                    {
                        changeBusyContentCallback(message, Array.Empty<object>());
                    }
                    else
                    {
                        makeBusySubscription = makeBusyCallback(message, Array.Empty<object>());
                    }
                }
                else
                {
                    // Setting this back to null lets the next progress open a new busy view rather
                    // than update the one just closed.
                    makeBusySubscription?.Dispose();
                    makeBusySubscription = null;
                }
            });

        return Disposable.Create(() =>
        {
            subscription.Dispose();
            makeBusySubscription?.Dispose();
            makeBusySubscription = null;
        });
    }
}
