using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using ReactiveUI;
using Pelberia.Editor.ViewModel.Dialogs;

namespace Pelberia.Editor.View.Abstraction
{
    public partial class IdentityServerDialogAdapter
    {
        /// <summary>
        /// Creates the platform login dialog through the view model's factory and keeps it in step
        /// with the view model: each address the view model is given is navigated to, each address
        /// reached goes back to the view model, and the loading, error and progress states follow.
        /// </summary>
        private void Initialize(IdentityServerDialogViewModelBase viewModel)
        {
            _viewModel = viewModel;
            _loginDialog = viewModel.LoginDialogFactory.Create(viewModel);
            _loginDialog.Title = viewModel.Title;
            _loginDialog.NavigatedTo = viewModel.OnBrowserNavigated;
            _loginDialog.Retry = RetryLogin;
            _loginDialog.Closed += OnLoginDialogClosed;
            Closed += OnClosed;

            viewModel.WhenAnyValue(x => x.Url)
                .Where(url => !string.IsNullOrEmpty(url))
                .Subscribe(_loginDialog.Navigate)
                .DisposeWith(Disposables);
            viewModel.WhenAnyValue(x => x.IsLoading).Subscribe(SetIsLoading).DisposeWith(Disposables);
            viewModel.WhenAnyValue(x => x.ErrorMessage).Subscribe(SetErrorMessage).DisposeWith(Disposables);
            viewModel.WhenAnyValue(x => x.HasError).Subscribe(SetHasError).DisposeWith(Disposables);
            viewModel.WhenAnyValue(x => x.IsLoginInProgress).Subscribe(SetIsLoginInProgress).DisposeWith(Disposables);
        }
    }
}
