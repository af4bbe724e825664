/*
 * Runs the login screen: LoginCommand runs Login, which calls the authentication service with the
 * RememberMe choice and a fresh cancellation token, while IsLoggingIn mirrors the command's
 * execution state. CancelLoginCommand cancels that token through CancelLogin. A cancelled login is
 * followed by a logout, and other failures are logged and shown in a message box. Login and
 * CancelLogin share the single cancellation source field.
 */
using Pelberia.Common.ViewModels;
using System.Diagnostics;
using System.Reactive.Concurrency;
using Serilog;
using TelvaRia.Core.ViewModels.Tags;
using TelvaRia.Model.Services;
using Pelberia.Client.Telemetry;
using Pelberia.Common;
using ReactiveUI;
using Pelberia.Common.Services;
using System.Windows.Input;
using Avalonia.Threading;
using TelvaRia.Core.Extensions;

namespace TelvaRia.Core.ViewModels;

[CacheableViewModel(IsCached = true, AllowDispose = false)]
public class LoginViewModel : RoutableViewModelBase, IFullScreenRoutableViewModel
{
	private readonly IAuthenticationService _auth;
	private readonly IMessageBoxService _messageBoxService;
	/// <summary>
	/// Token source of the login in progress; it is null when no attempt is running.
	/// </summary>
	private CancellationTokenSource? _loginCancellationSource;

	public LoginViewModel(IAuthenticationService auth, IMessageBoxService messageBoxService)
	{
		_auth = auth;
		_messageBoxService = messageBoxService;

		var cmd = ReactiveCommand.CreateFromTask(Login);
		LoginCommand = cmd;
		CancelLoginCommand = ReactiveCommand.Create(CancelLogin);

		// True from the time the command starts until the Login task completes.
		_isLoggingIn = cmd.IsExecuting.ToProperty(this,
			t => t.IsLoggingIn);

		// When the service has saved credentials, RememberMe is set to true and login starts at
		// construction, with no user action.
		if (auth.CanLoginWithSavedCredentials)
		{
			RememberMe = auth.CanLoginWithSavedCredentials;
			cmd.Execute().Subscribe();
		}
	}

	public ICommand LoginCommand { get; }
	public ICommand CancelLoginCommand { get; }

	private bool _rememberMe;

	public bool RememberMe
	{
		get => _rememberMe;
		set => this.RaiseAndSetIfChanged(ref _rememberMe, value);
	}

	#region IsLoggingIn
	/// <summary>
	/// Notifies when a login operation is in progress.
	/// </summary>
	private readonly ObservableAsPropertyHelper<bool> _isLoggingIn;

	public bool IsLoggingIn => _isLoggingIn.Value;
	#endregion

	private async Task Login()
	{
		using (MakeBusy("Logging in..."))
		{
			try
			{
				// Cancels and clears any earlier attempt's source before making a new one, so only
				// the newest attempt can be cancelled.
				CancelLogin();

				_loginCancellationSource = new CancellationTokenSource();
				await _auth.Login(RememberMe, _loginCancellationSource.Token);

				using (var activity = OpenTelemetryClient.Instance.StartActivity("app.login"))
				{
					activity?.SetStatus(ActivityStatusCode.Ok, null);
				}
			}
			catch (OperationCanceledException)
			{
				// After a cancellation, the service's Logout is called.
				await Logout();
			}
			catch (Exception e)
			{
				Log.Error(e, "An error occurred during log in attempt.");
                // The message box is posted to the UI thread and not awaited, so Login and its
                // busy state end without waiting for the user.
                Dispatcher.UIThread.Post(() =>
                    {
                        _messageBoxService.ShowMessage("Error", e.Message, MessageButtons.OK).Forget();
                    }
                    , DispatcherPriority.Normal);
			}
			finally
			{
				// If CancelLogin already disposed and cleared the source, the null check skips a
				// second Dispose.
				_loginCancellationSource?.Dispose();
				_loginCancellationSource = null;
			}
		}
	}

	private async Task Logout()
	{
		using (MakeBusy("Logging out..."))
		{
			try
			{
				await _auth.Logout();
			}
			catch (Exception error)
			{
				Log.Error(error, "An error occurred during log out.");
				await _messageBoxService.ShowMessage("Error", error.Message, MessageButtons.OK);
			}
		}
	}

	private void CancelLogin()
	{
		// Cancel runs before Dispose so that the pending auth.Login sees the token as cancelled.
		_loginCancellationSource?.Cancel();
		_loginCancellationSource?.Dispose();
		_loginCancellationSource = null;
	}
}
