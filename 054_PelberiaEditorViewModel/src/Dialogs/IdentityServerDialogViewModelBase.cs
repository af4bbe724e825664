using Duende.IdentityModel.OidcClient.Browser;
using ReactiveUI;
using Serilog;
using Pelberia.Client.Security.Authentication;
using Pelberia.Data;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Services.Security;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Interfaces;
using System.Reactive.Disposables;
using ILogger = Serilog.ILogger;

namespace Pelberia.Editor.ViewModel.Dialogs;

/// <summary>
/// Provides properties to handle communication with the IdentityServer login.
/// It requires an instance of a browser that implements the <see cref="IBrowser"/> interface.
/// The browser is providing the properties to interact with the <see cref="IBrowser"/> for login and logout operations.
/// </summary>
public abstract class IdentityServerDialogViewModelBase : DialogViewModel, IBrowser
{
   protected readonly IAuthenticationService _authenticationService;
   protected readonly IUserContextManager _userContextManager;
   protected readonly IIdentityServerConfiguration _identityServerConfiguration;
   protected readonly IApplication _app;
   /// <summary>
   /// Completed with the browser's result when the login flow ends; InvokeAsync hands its task to
   /// the OIDC client.
   /// </summary>
   protected TaskCompletionSource<BrowserResult>? _browserRequestTask;
   private ILogger? _logger;
   protected bool _isLoading;
   private bool _isLoginInProgress;
   protected string? _url;
   private string? _errorMessage;

   /// <summary>
   /// Gets the value indicating whether the shutdown application button is shown.
   /// </summary>
   public abstract bool ShowShutdownApplicationButton { get; }

   /// <summary>
   /// Initialize the view model.
   /// </summary>
   public abstract Task Initialize();

   public ILoginDialogFactory LoginDialogFactory { get; }

   /// <summary>
   /// Gets the logger instance for this ViewModel.
   /// </summary>
   protected ILogger Logger => _logger ?? (_logger = Log.ForContext(GetType()));

   /// <summary>
   /// Gets the redirect URI for the identity server.
   /// </summary>
   public string RedirectUri => _identityServerConfiguration.RedirectUri;

   /// <summary>
   /// Gets a value indicating whether an operation is ongoing.
   /// </summary>
   public bool IsLoading
   {
      get => _isLoading;
      protected set => this.RaiseAndSetIfChanged(ref _isLoading, value);
   }

   /// <summary>
   /// Gets a value indicating whether a login operation is in progress.
   /// </summary>
   public bool IsLoginInProgress
   {
      get => _isLoginInProgress;
      set => this.RaiseAndSetIfChanged(ref _isLoginInProgress, value);
   }

   /// <summary>
   /// Gets the url.
   /// </summary>
   public string Url
   {
      // Null until the first InvokeAsync sets it from the browser options.
      get => _url!;
      protected set => this.RaiseAndSetIfChanged(ref _url, value);
   }

   /// <summary>
   /// Gets the error message.
   /// </summary>
   public string? ErrorMessage
   {
      get => _errorMessage;
      protected set => this.RaiseAndSetIfChanged(ref _errorMessage, value);
   }

   /// <summary>
   /// Returns true if there is an error message available, false otherwise.
   /// </summary>
   public bool HasError => !string.IsNullOrEmpty(ErrorMessage);

   /// <inheritdoc/>
   public override bool IsCloseableByEscape => false;

   /// <summary>
   /// Invokes the <see cref="Initialize"/> method.
   /// </summary>
   public IReactiveCommand LoadedCommand { get; }

   /// <summary>
   /// Provides a command for shutting down the application.
   /// </summary>
   public IDelegateCommand ShutdownApplicationCommand { get; }

   /// <summary>
   /// Provides a command for showing error messages
   /// </summary>
   public IDelegateCommand<string> ShowErrorCommand { get; }

   protected IdentityServerDialogViewModelBase(InfrastructureBroker infrastructureBroker, AppBroker appBroker,
      IAuthenticationService authenticationService, IUserContextManager userContextManager,
      IIdentityServerConfiguration identityServerConfiguration, ILoginDialogFactory loginDialogFactory) :
      base(infrastructureBroker, appBroker)
   {
      _app = appBroker.Application;
      _authenticationService = authenticationService;
      _userContextManager = userContextManager;
      _identityServerConfiguration = identityServerConfiguration;
      LoginDialogFactory = loginDialogFactory;

      // Must run before any InvokeAsync call, which dereferences the completion source without a
      // null check.
      Reset();
      LoadedCommand = ReactiveCommand
         .CreateFromTask(Initialize)
         .DisposeWith(Disposables);

      ShutdownApplicationCommand = infrastructureBroker.MvvmManager.CreateCommand(OnShutdownApplicationCommand);
      ShowErrorCommand = infrastructureBroker.MvvmManager.CreateCommand<string>(OnShowErrorCommand);

      // HasError is derived from ErrorMessage and raises no change on its own, so it is raised
      // here whenever ErrorMessage changes.
      this.WhenAnyValue(x => x.ErrorMessage).Subscribe(_ => this.RaisePropertyChanged(nameof(HasError)))
         .DisposeWith(Disposables);
   }

   /// <summary>
   /// Each TaskCompletionSource completes only once, so a new one is needed before another login or
   /// logout round.
   /// </summary>
   protected void Reset()
   {
      _browserRequestTask = new TaskCompletionSource<BrowserResult>();
   }

   /// <summary>
   /// Only the start URL is used; the cancellation token is ignored, and the task finishes only
   /// when the source is completed elsewhere.
   /// </summary>
   public Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken = default)
   {
      Url = options.StartUrl;
      return _browserRequestTask!.Task;
   }

   public virtual void OnBrowserNavigated(Uri uri)
   {
      // Loading ends only once the embedded browser reaches a page of the identity server.
      if (_identityServerConfiguration.IsIdentityServerUri(uri))
      {
         IsLoading = false;
      }
   }

   private void OnShutdownApplicationCommand()
   {
      // forceQuit is false, so the application's normal shutdown path is used.
      _app.Quit(immediately: false);
   }

   private void OnShowErrorCommand(string error)
   {
      ErrorMessage = error;
   }
}
