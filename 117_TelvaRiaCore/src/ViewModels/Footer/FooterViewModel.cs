/*
 * Shows the signed-in user's full name and keeps a busy indication up while customer-tag loads are
 * in progress. The constructor subscribes to the user-change event and to the tag provider's
 * load-started and load-finished events, and registers each subscription with this view model
 * through DisposeWith. A counter tracks overlapping loads. On every start or finish, the current
 * busy token is released and a new one is taken only while loads are still outstanding.
 */
using System;
using System.Reactive;
using ReactiveUI;
using TelvaRia.Core.StateProviders;
using TelvaRia.Model;
using TelvaRia.Model.Services;
using Pelberia.Common;
using TelvaRia.Model.Extensions;

namespace TelvaRia.Core.ViewModels.Footer
{
    public class FooterViewModel : ViewModelBase, IFooterViewModel
    {
        private readonly IAuthenticationService _authenticationService;
        private readonly ITagReportsStateProvider _tagReportsStateProvider;
        private string _username;

        public FooterViewModel(IAuthenticationService authenticationService, ITagReportsStateProvider tagReportsStateProvider)
        {
            _authenticationService = authenticationService;
            _tagReportsStateProvider = tagReportsStateProvider;

            _authenticationService
                .CurrentUserChanged
                .SafeSubscribe(Refresh)
                .DisposeWith(this);
            _tagReportsStateProvider
                .CustomerTagsLoadStarted
                .AsObservable(this)
                .SafeSubscribe(_ => OnCustomerTagsLoadStarted())
                .DisposeWith(this);

            _tagReportsStateProvider
                .CustomerTagsLoadFinished
                .AsObservable(this)
                .SafeSubscribe(_ => OnCustomerTagsLoadFinished())
                .DisposeWith(this);
        }

        public string Username
        {
            get { return _username; }
            private set { this.RaiseAndSetIfChanged(ref _username, value); }
        }

        /// <summary>
        /// A null user gives an empty name rather than null; otherwise the result is first and last
        /// name joined by one space.
        /// </summary>
        private void Refresh(User currentUser)
        {
            Username = currentUser == null ? string.Empty : currentUser.FirstName + " " + currentUser.LastName;
        }

        /// <summary>
        /// Number of tag loads started but not yet finished.
        /// </summary>
        private int _customerTagsBusyCounter;
        private IDisposable _busySubscription;

        private void OnCustomerTagsLoadStarted()
        {
            _customerTagsBusyCounter++;
            UpdateBusyInfo();
        }

        private void OnCustomerTagsLoadFinished()
        {
            _customerTagsBusyCounter--;
            UpdateBusyInfo();
        }

        /// <summary>
        /// Two starts followed by one finish leave the counter at 1, so a fresh token is taken. The
        /// second finish brings it to 0, so the old token is disposed and no new one is made.
        /// </summary>
        private void UpdateBusyInfo()
        {
            _busySubscription?.Dispose();

            if (_customerTagsBusyCounter > 0)
            {
                _busySubscription = MakeBusy("Loading possessions data...");
                _busySubscription.DisposeWith(this);
            }
        }
    }
}
