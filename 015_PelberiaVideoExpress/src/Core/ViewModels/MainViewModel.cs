/*
 * Acts as the application's screen host and its navigation service at once. Each navigation
 * resolves the target view model from the Splat locator and runs the matching RoutingState command
 * through EnsureInvokeOnUI. It then raises a change for CurrentRoutableViewModel so bindings pick
 * up the new page. On activation it opens the login page and starts the saved-credentials login.
 */
using ReactiveUI;
using Splat;
using Pelberia.Common;
using Pelberia.VideoExpress.Services;
using System;
using System.Reactive.Disposables;
using System.Threading.Tasks;

namespace Pelberia.VideoExpress.Core.ViewModels
{
    public sealed class MainViewModel
        : ViewModelBase, IScreen, IActivatableViewModel, INavigationService
    {
        public RoutingState Router { get; } = new RoutingState();

        public ViewModelActivator Activator { get; } = new ViewModelActivator();

        public MainViewModel()
            : base()
        {
            // OnActivated runs each time the view activates this view model, and each run
            // navigates to a new login page.
            this.WhenActivated(OnActivated);
        }

        public IRoutableViewModel CurrentRoutableViewModel => Router.GetCurrentViewModel();

        public async Task<TViewModel> NavigateTo<TViewModel>()
            where TViewModel : IRoutableViewModel
        {
            TViewModel vm = Locator.Current.GetService<TViewModel>();
            await EnsureInvokeOnUI(() =>
            {
                // Execute returns an observable that does nothing until subscribed, so Subscribe
                // is what actually performs the navigation.
                Router.Navigate.Execute(vm).Subscribe();
                this.RaisePropertyChanged(nameof(CurrentRoutableViewModel));
            });
            return vm;
        }

        public async Task<TViewModel> NavigateTo<TViewModel, TParameter>(TParameter parameter)
            where TViewModel : IRoutableViewModelWithParameter<TParameter>
        {
            TViewModel vm = Locator.Current.GetService<TViewModel>();
            // The parameter is assigned before the view model is pushed, so it is already in place
            // when the page is shown.
            vm.Parameter = parameter;
            await EnsureInvokeOnUI(() =>
            {
                Router.Navigate.Execute(vm).Subscribe();
                this.RaisePropertyChanged(nameof(CurrentRoutableViewModel));
            });
            return vm;
        }

        public Task NavigateBack()
        {
            return EnsureInvokeOnUI(() =>
            {
                Router.NavigateBack.Execute().Subscribe();
                this.RaisePropertyChanged(nameof(CurrentRoutableViewModel));
            });
        }

        public Task NavigateBackTo<TViewModel>()
            where TViewModel : IRoutableViewModel
        {
            var vm = Locator.Current.GetService<TViewModel>();
            return EnsureInvokeOnUI(() =>
            {
                // NavigateAndReset clears the navigation stack, so the resolved view model becomes
                // its only entry.
                Router.NavigateAndReset.Execute(vm).Subscribe();
                this.RaisePropertyChanged(nameof(CurrentRoutableViewModel));
            });
        }

        /// <summary>
        /// This handler is async void. TryLoginWithSavedCredentials is also async void, so the
        /// saved login runs unawaited after the login page is shown.
        /// </summary>
        private async void OnActivated(CompositeDisposable obj)
        {
            var loginScreen = await NavigateTo<LoginViewModel>();
            loginScreen.TryLoginWithSavedCredentials();
        }
    }
}
