/*
 * Manages sign-in to SACS through the authentication service and shows the token status reported
 * by the refresh-token checker. A successful login stores the refresh token under the client id
 * and then raises a token-persisted event and a login event. Camera permission is read again each
 * time the user context loads, and it gates the reconnect command. Reconnect cancels any running
 * login, swaps in a new shared cancellation source and runs the login on the thread pool.
 * Subscriptions, commands and the current source are tied to Disposables.
 */
using System.Reactive;
using System.Reactive.Linq;
using DynamicData.Binding;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Serilog;
using Pelberia.Data;
using Pelberia.Data.Commands;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Bralavan;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Content;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.ViewModel.Main;

public partial class SacsLoginViewModel : ReactiveViewModel
{
    private readonly IBralavanAuthentication _bralavanAuthentication;
    private readonly IEventManager _eventManager;
    private readonly IDataAggregator _dataAggregator;

    public ReactiveCommand<Unit, Unit> ReconnectToSacsCommand { get; }
    public ReactiveCommand<Unit, Unit> LoginToSacsCommand { get; }
    public ReactiveCommand<Unit, Unit> CancelLoginSacsCommand { get; }

    private readonly ObservableAsPropertyHelper<ExternalTokenStatusEnum> _tokenStatus;
    public ExternalTokenStatusEnum TokenStatus => _tokenStatus.Value;

    private CancellationTokenSource _reconnectCancellation;

    [Reactive]
    public partial bool HasCameraPermission { get; private set; }

    public SacsLoginViewModel(InfrastructureBroker infrastructureBroker, DataBroker dataBroker, ContextBroker contextBroker, SacsServices sacsServices)
    {
        ArgumentNullException.ThrowIfNull(infrastructureBroker);
        ArgumentNullException.ThrowIfNull(dataBroker);
        ArgumentNullException.ThrowIfNull(contextBroker);
        ArgumentNullException.ThrowIfNull(sacsServices);

        var climateService = sacsServices.ExternalRefreshTokenCheckerService;
        _bralavanAuthentication = sacsServices.BralavanAuthentication;
        _eventManager = infrastructureBroker.EventManager;
        _dataAggregator = dataBroker.DataAggregator;

        Observable
            .FromEvent(action => contextBroker.UserContext.Loaded += action, action => contextBroker.UserContext.Loaded -= action)
            .ObserveOnUI()
            .Subscribe(_ => HasCameraPermission = contextBroker.ScopeAccess.CameraPanel)
            .DisposeWith(Disposables);

        // The factory runs only when the command executes, so it sees CancelLoginSacsCommand,
        // which is assigned further down. When cancel emits, TakeUntil ends the sequence and
        // disposes the StartAsync subscription, which cancels the token passed to LoginToSacs.
        LoginToSacsCommand = ReactiveCommand.CreateFromObservable(() => Observable
            .StartAsync(LoginToSacs)
            .TakeUntil(CancelLoginSacsCommand))
            .DisposeWith(Disposables);

        ReconnectToSacsCommand = ReactiveCommand.CreateFromTask(ReconnectToSacs, this.WhenAnyValue(x => x.HasCameraPermission))
            .DisposeWith(Disposables);

        // Cancel can run only while a login or a reconnect is in progress. It cancels the
        // reconnect source directly and stops a command-driven login through the TakeUntil above.
        CancelLoginSacsCommand = ReactiveCommand.Create(() => _reconnectCancellation?.Cancel(), Observable.CombineLatest(LoginToSacsCommand.IsExecuting, ReconnectToSacsCommand.IsExecuting, (a, b) => a || b))
            .DisposeWith(Disposables);

        _tokenStatus = climateService.ExternalTokenStatus.ObserveOnUI().ToProperty(this, nameof(TokenStatus))
            .DisposeWith(Disposables);
    }

    private async Task LoginToSacs(CancellationToken cancellationToken)
    {
        Log.Information("Logging in to SACS");
        var authResult = await _bralavanAuthentication.Login(cancellationToken);
        // A login cancelled while awaiting stores nothing and raises no events, even if a result
        // came back.
        if (cancellationToken.IsCancellationRequested)
            return;
        // A failed result is dropped without logging or raising any event.
        if (authResult.IsSuccess)
        {
            await _dataAggregator.Security.PersistExternalRefreshToken(_bralavanAuthentication.ClientId, authResult.Tokens.RefreshToken);
            _eventManager.Raise<TokenPersistedEvent, TokenPersistedEventArgs>(new TokenPersistedEventArgs());
            _eventManager.Raise<SacsLoginEvent, EventArgs>(EventArgs.Empty);
        }
    }

    private async Task ReconnectToSacs()
    {
        Log.Information("Reconnecting to SACS");
        // Cancelling first stops a login started from LoginToSacsCommand. The await then makes
        // sure the previous reconnect has been signalled before its source is replaced.
        CancelLoginSacsCommand?.Execute().Subscribe();
        await (_reconnectCancellation?.CancelAsync() ?? Task.CompletedTask);
        if (_reconnectCancellation != null)
            Disposables.Remove(_reconnectCancellation);
        _reconnectCancellation = new CancellationTokenSource();
        // The current source is tied to Disposables; a replaced source is removed and disposed
        // above.
        _reconnectCancellation.DisposeWith(Disposables);
        // The same token goes to Task.Run, so a cancel that lands before scheduling skips the
        // login entirely.
        await Task.Run(() => LoginToSacs(_reconnectCancellation.Token), _reconnectCancellation.Token);
    }
}
