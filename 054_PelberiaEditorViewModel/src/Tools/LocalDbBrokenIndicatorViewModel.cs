/*
 * Reports when the local database is not connected while a user is signed in, and shows an error
 * dialog once. IsLocalDatabaseUnavailable has no backing field, so its change notifications come
 * from the user context's Changed event and from the connection observable.
 */
using System.Reactive.Linq;
using System.Windows.Input;
using ReactiveUI;
using Splat;
using Pelberia.Data.Local;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Resources;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.Tools;

public class LocalDbBrokenIndicatorViewModel : ReactiveViewModel
{
    private readonly IOffline _offline;
    private readonly Pelberia.Data.IUserContext _userContext;

    public bool IsLocalDatabaseUnavailable => !_offline.IsConnected && _userContext.IsAuthenticated;

    public ICommand ShowMessageCommand { get; }

    public LocalDbBrokenIndicatorViewModel(IOffline offline, Pelberia.Data.IUserContext userContext,
        IDialogService dialogService)
    {
        _offline = offline;
        _userContext = userContext;

        Observable
            .FromEvent(h => _userContext.Changed += h, h => _userContext.Changed -= h)
            .Subscribe(_ => this.RaisePropertyChanged(nameof(IsLocalDatabaseUnavailable)))
            .DisposeWith(Disposables);

        _offline.IsConnectedObservable
            .Subscribe(_ => this.RaisePropertyChanged(nameof(IsLocalDatabaseUnavailable)))
            .DisposeWith(Disposables);

        ShowMessageCommand = new Command(() =>
        {
            dialogService.MessageBox(Strings.DataServiceError, Strings.DataServiceError_IO + Environment.NewLine + Environment.NewLine + Strings.DataServiceError_Support);
        });

        // Throttle emits only after the value has stayed unchanged for five seconds, so an outage
        // that recovers sooner ends on false and is filtered out. Take(1) limits the dialog to one
        // showing per instance.
        this.WhenAnyValue(x => x.IsLocalDatabaseUnavailable)
            .Throttle(TimeSpan.FromSeconds(5))
            .ObserveOn(RxApp.MainThreadScheduler)
            .Where(isUnavailable => isUnavailable)
            .Take(1)
            .Subscribe(_ => ShowMessageCommand.Execute(null))
            .DisposeWith(Disposables);
    }   
}
