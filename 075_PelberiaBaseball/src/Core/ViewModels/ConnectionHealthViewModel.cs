/*
 * Holds callers of ConfirmRetry on pending TaskCompletionSource objects kept in _awaiters, and
 * exposes IsVisible as true while any are pending. RetryCommand completes every pending wait with
 * true. CancelCommand completes them with false, and so do certain application-state changes. All
 * access to _awaiters is locked because waits are added, removed and completed from different
 * threads.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Threading;
using Pelberia.Api.Commands;
using Pelberia.Baseball.App;
using Pelberia.Common;
using DynamicData;
using Humanizer;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using static System.LogArea;

namespace Pelberia.Baseball.Core.ViewModels;

public sealed partial class ConnectionHealthViewModel : ViewModelBase
{
    private ApplicationState _appState;

    public ConnectionHealthViewModel(IApplicationStateProvider appState)
    {
        // StartWith seeds _appState with the current state, so ConfirmRetry can read it before any
        // change arrives.
        appState.Changed.Select(x => x.New).StartWith(appState.Current).Subscribe(v => _appState = v).DisposeWith(this);
        // Rejects all pending waits when the user is gone, the app goes offline, or the change
        // reason is State or Results.
        appState.Changed.Where(x => x.New.User == null || x.New.Offline ||
                                    x.Reason is ApplicationStateChangeReason.State or ApplicationStateChangeReason.Results).Subscribe(x => CompleteConfirm(false, x.Reason.ToString())).DisposeWith(this);

        RetryCommand = ReactiveCommandFactory.Create(() => CompleteConfirm(true, "User confirmed retry"));
        CancelCommand = ReactiveCommandFactory.Create(() => CompleteConfirm(false, "User canceled retry"));

        // Every list change schedules a visibility refresh; Concat runs these refreshes one after
        // another rather than overlapping.
        _awaiters.Connect().ObserveOnUI().Select(_ => Observable.FromAsync(UpdateIsVisible, RxApp.MainThreadScheduler)).Concat().Subscribe().DisposeWith(this);
    }

    private readonly SourceList<TaskCompletionSource<bool>> _awaiters = new();
    [Reactive] public partial bool IsVisible { get; private set; }

    public ReactiveCommand<Unit> RetryCommand { get; }

    public ReactiveCommand<Unit> CancelCommand { get; }

    public async Task<bool> ConfirmRetry(CancellationToken cancellation = default)
    {
        if (_appState.User == null)
        {
            this.LogInformation(nameof(ConnectionCheck), "Reject retry because no logged in user.");
            return false;
        }

        if (_appState.Offline)
        {
            this.LogInformation(nameof(ConnectionCheck), "Reject retry because app is in offline mode.");
            return false;
        }

        var completion = new TaskCompletionSource<bool>();
        lock (_awaiters)
        {
            _awaiters.Add(completion);
        }

        // If the caller cancels, the wait is removed and its task is cancelled, so the await
        // throws instead of returning.
        using (cancellation.Register(() =>
               {
                   this.LogInformation(nameof(ConnectionCheck), "Confirm retry canceled by caller.");
                   lock (_awaiters)
                   {
                       _awaiters.Remove(completion);
                   }

                   completion.TrySetCanceled(cancellation);
               }))
            await completion.Task;

        // The task has already completed at this point, so Result does not block.
        return completion.Task.Result;
    }

    private async Task UpdateIsVisible()
    {
        if (Dispatcher.UIThread.CheckAccess())
            UpdateVisibility();
        else
            await Dispatcher.UIThread.InvokeAsync(UpdateVisibility);
    }

    private void CompleteConfirm(bool result, string reason)
    {
        lock (_awaiters)
        {
            if (_awaiters.Count == 0)
                return;

            this.LogInformation(nameof(ConnectionCheck), $"Confirm retry completed with result {result} because of {reason}.");

            // Every pending caller receives the same result.
            foreach (var awaiter in _awaiters.Items) 
                awaiter.TrySetResult(result);

            _awaiters.Clear();
        }
    }

    private void UpdateVisibility()
    {
        bool isVisible;
        lock (_awaiters)
        {
            isVisible = _awaiters.Count > 0;
        }
        IsVisible = isVisible;
    }
}
