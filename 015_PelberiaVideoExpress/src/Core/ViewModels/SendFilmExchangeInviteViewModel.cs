/*
 * Runs a form that sends a film exchange invite to an opponent by name and email. Items holds a
 * game-upload selector and a non-game-upload selector, and SelectedItem decides which one supplies
 * IDs. Send is enabled only when both text fields contain non-whitespace text.
 * SendFilmExchangeInvite checks the fields again, collects the IDs, asks whether to continue when
 * none are selected, and picks one of two data-service calls depending on the user's credential
 * permission. It reports the outcome in a message.
 */
using ReactiveUI;
using Splat;
using Pelberia.Common.Services;
using Pelberia.VideoExpress.Core.Resources;
using Pelberia.VideoExpress.Model;
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Model.Models;
using Pelberia.VideoExpress.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Pelberia.VideoExpress.Core.ViewModels
{
    public sealed class SendFilmExchangeInviteViewModel
        : ReactiveObject, IRoutableViewModel, IEnableLogger
    {
        private readonly INavigationService _navigation;
        private readonly INotificationService _notifications;
        private readonly IDataService _dataService;
        private readonly IUserService _userService;
        private string _OpponentName;
        private string _OpponentEmail;
        private ObservableCollection<object> _Items;
        private object _SelectedItem;

        public SendFilmExchangeInviteViewModel(
            IScreen screen,
            INavigationService navigation,
            INotificationService notifications,
            IDataService dataService,
            IUserService userService)
        {
            // Every dependency goes through CommonContract before it is stored.
            CommonContract.RequiresArgumentNotNull(screen != null, nameof(screen));
            CommonContract.RequiresArgumentNotNull(navigation != null, nameof(navigation));
            CommonContract.RequiresArgumentNotNull(notifications != null, nameof(notifications));
            CommonContract.RequiresArgumentNotNull(dataService != null, nameof(dataService));
            CommonContract.RequiresArgumentNotNull(userService != null, nameof(userService));

            _navigation = navigation;
            _notifications = notifications;
            _dataService = dataService;
            _userService = userService;

            HostScreen = screen;

            // This is recomputed on every change to either field. Example: name "A" with email " "
            // gives false, so Send stays disabled.
            IObservable<bool> formValid = this.WhenAnyValue(
                x => x.OpponentName,
                x => x.OpponentEmail,
                (name, email) =>
                {
                    return !string.IsNullOrWhiteSpace(name) && !string.IsNullOrWhiteSpace(email);
                });

            SendCommand = ReactiveCommand.CreateFromTask(SendFilmExchangeInvite, formValid);

            NavigateBackCommand = ReactiveCommand.Create<Task>(navigation.NavigateBack);

            // The game selector comes first, so the form opens with game uploads selected.
            Items = new ObservableCollection<object>
            {
                new SendFilmExchangeInviteGameViewModel(),
                new SendFilmExchangeInviteNonGameViewModel()
            };
            SelectedItem = Items.First();
        }

        public ICommand SendCommand { get; }

        public ICommand NavigateBackCommand { get; }

        public string OpponentName
        {
            get => _OpponentName;
            set => this.RaiseAndSetIfChanged(ref _OpponentName, value);
        }

        public string OpponentEmail
        {
            get => _OpponentEmail;
            set => this.RaiseAndSetIfChanged(ref _OpponentEmail, value);
        }

        public ObservableCollection<object> Items
        {
            get => _Items;
            set => this.RaiseAndSetIfChanged(ref _Items, value);
        }

        public object SelectedItem
        {
            get => _SelectedItem;
            set => this.RaiseAndSetIfChanged(ref _SelectedItem, value);
        }

        public string UrlPathSegment => "SendFilmExchangeInvite";

        public IScreen HostScreen { get; }

        public async Task SendFilmExchangeInvite()
        {
            // The command is already gated by formValid, but this public method can be called
            // directly, so it checks the fields again.
            if (string.IsNullOrWhiteSpace(OpponentName))
            {
                await _notifications.ShowMessage(Master.Error_OpponentNameInvalid, Master.Error, MessageButtons.OK, MessageIcon.None);
                return;
            }

            if (string.IsNullOrWhiteSpace(OpponentEmail))
            {
                await _notifications.ShowMessage(Master.Error_OpponentEmailInvalid, Master.Error, MessageButtons.OK, MessageIcon.None);
                return;
            }

            List<uint> gameIDs = new List<uint>();
            // If SelectedItem is neither selector type, gameIDs stays empty and the flow goes on
            // to the warning below.
            if (SelectedItem is SendFilmExchangeInviteGameViewModel)
            {
                // get IDs from Game uploads
                var vm = (SelectedItem as SendFilmExchangeInviteGameViewModel);
                // Each GameID is cast to uint for the data service's ID list.
                gameIDs = (from g in vm.IncludedGames select (uint)g.GameID).ToList();
            }
            else if (SelectedItem is SendFilmExchangeInviteNonGameViewModel)
            {
                // get IDs from Non-Game uploads
                var vm = (SelectedItem as SendFilmExchangeInviteNonGameViewModel);
                // Non-game videos also contribute their GameID, and isGame below tells the service
                // which kind the IDs are.
                gameIDs = (from v in vm.IncludedVideos select (uint)v.GameID).ToList();
            }

            if (gameIDs.Count == 0)
            {
                // The YesNo dialog shows Continue and Cancel as its labels, and a true result
                // means Continue.
                var result = await _notifications.ShowCustomMessage(
                    Warning.NoGamesSelected,
                    Master.Warning,
                    MessageButtons.YesNo,
                    MessageIcon.None,
                    new string[] { Master.Continue, Master.Cancel });

                // Both false and null, such as a closed dialog, cancel the send.
                if (result != true)
                {
                    return;
                }
            }

            bool inviteSent = false;
            // Only users with the game-selection permission send IDs. Without it, the collected
            // IDs are discarded and a plain invite is sent.
            if (_userService.Credential.FilmExchangeGameSelectionPermission)
            {
                if (gameIDs.Count == 0)
                {
                    // add a zero ID that the server knows how to process
                    gameIDs.Add(0);
                }

                // This is true for game uploads and false for non-game videos, and it goes to the
                // server along with the IDs.
                bool isGame = SelectedItem is SendFilmExchangeInviteGameViewModel;
                inviteSent = await _dataService.SendFilmExchangeInviteWithIDs(OpponentName, OpponentEmail, gameIDs, isGame);
            }
            else
            {
                inviteSent = await _dataService.SendFilmExchangeInviteWithoutIDs(OpponentName, OpponentEmail);
            }

            // The data-service result is shown as either the sent or the not-sent message, and the
            // form stays open either way.
            if (inviteSent)
            {
                _notifications.ShowMessage(Master.FilmExchange_Sent);
            }
            else
            {
                _notifications.ShowMessage(Master.FilmExchange_NotSent);
            }
        }
    }
}
