/*
 * Adapts a login dialog to the IDialogWindow contract so that sign-in and sign-out view models are
 * shown through the same dialog interface. Either constructor hands its view model to Initialize,
 * and the members then forward to _loginDialog and _viewModel. ShowDialog shows the window, starts
 * the view model and holds a busy indicator in Disposables until OnClosed disposes it. Closing
 * records whether the user did it, and a user close runs the view model's shutdown command.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Avalonia.Controls;
using Serilog;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Client.Security;

namespace Pelberia.Editor.View.Abstraction
{
    public partial class IdentityServerDialogAdapter : IDialogWindow
    {
        private IdentityServerDialogViewModelBase _viewModel;
        private ILoginDialog _loginDialog;
        /// <summary>
        /// Starts as true, so any close that does not come through Close(false) counts as the
        /// user's and makes OnClosed shut the application down.
        /// </summary>
        private bool _closingByUser = true;

        public CompositeDisposable Disposables { get; } = [];
        public bool CanMove { get; set; } = true;
        public bool CanClose { get; set; } = true;

        public IdentityServerDialogAdapter(IdentityServerLoginDialogViewModel viewModel)
        {
            Initialize(viewModel);
        }

        public IdentityServerDialogAdapter(IdentityServerLogoutDialogViewModel viewModel)
        {
            Initialize(viewModel);
        }

        public bool IsEnabled
        {
            get => _loginDialog.IsInteractionEnabled;
            set => _loginDialog.IsInteractionEnabled = value;
        }

        public event Action Closed;

        public void Close(bool initiatedByUser)
        {
            // The flag is stored before the dialog closes so that OnClosed reads the value given
            // here rather than the default.
            _closingByUser = initiatedByUser;
            _loginDialog.Close();
        }

        public void ShowDialog()
        {
            // Shown before the sign-in starts: a sign-in that fails at once (offline) shows the window
            // itself, which a later ShowDialog would find already shown.
            _loginDialog.ShowDialog();
            _viewModel.Initialize();
            // The busy token goes into Disposables and ends only when OnClosed disposes them.
            Disposables.Add(DependencyResolver.Get<BusyDispatcher>()
                .Begin("Logging in"));
        }

        public void Activate() { }

        public void SetDataContext(object dataContext) { }

        private void OnClosed()
        {
            // Disposing a CompositeDisposable disposes its current items and immediately disposes
            // any added later, so the busy token ends here.
            Disposables?.Dispose();
            if (_closingByUser)
            {
                _viewModel.ShutdownApplicationCommand.Execute(null);
            }
        }

        private void OnLoginDialogClosed(object sender, EventArgs args)
        {
            Closed?.Invoke();
        }

        private void SetIsLoading(bool value)
        {
            _loginDialog.IsLoading = value;
        }

        private void SetErrorMessage(string value)
        {
            _loginDialog.ErrorMessage = value;
        }

        private void SetHasError(bool value)
        {
            _loginDialog.HasError = value;
        }

        private void SetIsLoginInProgress(bool value)
        {
            _loginDialog.IsLoginInProgress = value;
        }

        /// <summary>
        /// Only the login view model has a retry command; for the logout view model the cast gives
        /// null and nothing runs.
        /// </summary>
        private void RetryLogin()
        {
            (_viewModel as IdentityServerLoginDialogViewModel)?.RetryLoginCommand.Execute(null);
        }
    }
}
