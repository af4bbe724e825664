/*
 * Exposes two flags for an offline indicator: whether the user has forced offline mode, and the
 * online service's reported status. Each flag is kept in step by a subscription that is disposed
 * with the view model.
 */
using ReactiveUI;
using System;
using System.Reactive;
using System.Reactive.Linq;
using Pelberia.Client.Security;
using Pelberia.Data.Web;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Abstract;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.Tools;

public class OfflineIndicatorViewModel : ReactiveViewModelWithEvents
{
    private readonly IOptionsProvider _optionsProvider;
    private bool _forceOffline;
    private bool _isOnline;

    public bool ForceOffline
    {
        get => _forceOffline;
        private set => this.RaiseAndSetIfChanged(ref _forceOffline, value);
    }

    public bool IsOnline
    {
        get => _isOnline;
        private set => this.RaiseAndSetIfChanged(ref _isOnline, value);
    }

    public OfflineIndicatorViewModel(
        IOptionsProvider optionsProvider,
        IOnline online,
        IEventManager eventsManager) : base(eventsManager)
    {
        _optionsProvider = optionsProvider;
        var userOptions = optionsProvider.Current;

        // The event's arguments are ignored; each raise rereads ForceOffline from the options
        // object read once at construction. StartWith sets the current value immediately instead
        // of waiting for the first change.
        Observable
            .FromEvent<AppUserOptions.UpdateDelegate, bool>(a => delegate
            {
                a(userOptions.GeneralOptions.ForceOffline);
            }, h => userOptions.OnForceOfflineChanged += h, h => userOptions.OnForceOfflineChanged -= h)
            .StartWith(userOptions.GeneralOptions.ForceOffline)
            .Subscribe(f => ForceOffline = f).DisposeWith(Disposables);

        _ = online.ServiceStatus.Subscribe(isOnline =>
        {
            IsOnline = isOnline;
        }).DisposeWith(Disposables);
    }
}
