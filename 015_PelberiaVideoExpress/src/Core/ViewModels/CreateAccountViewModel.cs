/*
 * Backs a sign-up form for a new film-exchange account tied to an access code. The leagues passed
 * in fill the league list. Setting SelectedLeague clears the team choice and fetches that league's
 * teams using the access code. CreateAccount checks the required fields, submits everything
 * through the data service and reports any failure via the notification service.
 */
using System;
using ReactiveUI;
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Model.Models;
using Serilog;
using Splat;
using Pelberia.Common.Services;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Threading;
using System.Collections.Generic;
using Pelberia.VideoExpress.Core.Resources;

namespace Pelberia.VideoExpress.Core.ViewModels
{
    public class CreateAccountViewModel : ReactiveObject
    {
        private IDataService _dataService;
        private INotificationService _notifications;

        private string _accessCode;

        private ObservableCollection<LeagueModel> _Leagues;
        private LeagueModel _SelectedLeague;

        private ObservableCollection<TeamModel> _Teams;
        private TeamModel _SelectedTeam;

        private string _FirstName;
        private string _LastName;
        private string _Email;
        private string _Title;
        private string _Phone;

        /// <summary>
        /// Belongs to the newest team load. Each new load cancels the previous one, so a slower,
        /// older reply can't overwrite the teams of a league chosen since.
        /// </summary>
        private CancellationTokenSource _ctsLoadTeams;

        public CreateAccountViewModel(string accessCode, List<LeagueModel> leagues)
        {
            _dataService = Locator.Current.GetService<IDataService>();
            _notifications = Locator.Current.GetService<INotificationService>();

            _accessCode = accessCode;

            Leagues = new ObservableCollection<LeagueModel>(leagues);
        }

        public ObservableCollection<LeagueModel> Leagues
        {
            get { return _Leagues; }
            set { _Leagues = this.RaiseAndSetIfChanged(ref _Leagues, value); }
        }

        public LeagueModel SelectedLeague
        {
            get { return _SelectedLeague; }
            set
            {
                // LoadTeams runs on every set, even when the same league is set again. It isn't
                // awaited, so the setter returns before the teams arrive.
                _SelectedLeague = this.RaiseAndSetIfChanged(ref _SelectedLeague, value);
                LoadTeams();
            }
        }

        public ObservableCollection<TeamModel> Teams
        {
            get { return _Teams; }
            set { _Teams = this.RaiseAndSetIfChanged(ref _Teams, value); }
        }

        public TeamModel SelectedTeam
        {
            get { return _SelectedTeam; }
            set { _SelectedTeam = this.RaiseAndSetIfChanged(ref _SelectedTeam, value); }
        }

        public string FirstName
        {
            get { return _FirstName; }
            set { _FirstName = this.RaiseAndSetIfChanged(ref _FirstName, value); }
        }

        public string LastName
        {
            get { return _LastName; }
            set { _LastName = this.RaiseAndSetIfChanged(ref _LastName, value); }
        }

        public string Email
        {
            get { return _Email; }
            set { _Email = this.RaiseAndSetIfChanged(ref _Email, value); }
        }

        public string Title
        {
            get { return _Title; }
            set { _Title = this.RaiseAndSetIfChanged(ref _Title, value); }
        }

        public string Phone
        {
            get { return _Phone; }
            set { _Phone = this.RaiseAndSetIfChanged(ref _Phone, value); }
        }

        private async Task LoadTeams()
        {
            if (_ctsLoadTeams != null)
            {
                _ctsLoadTeams.Cancel();
            }

            var cts = _ctsLoadTeams = new CancellationTokenSource();

            // Cleared before fetching so the old league's teams can't be picked while the new ones
            // load. They stay null if no league is chosen or the service returns null.
            Teams = null;
            SelectedTeam = null;

            if (SelectedLeague != null)
            {
                var result = await _dataService.GetFilmExchangeTeams(_accessCode, SelectedLeague.LeagueID);

                // The token isn't passed to the service. It only marks this call's result as stale
                // once a newer call has replaced it.
                if (cts.IsCancellationRequested)
                {
                    return;
                }

                if (result != null)
                {
                    Teams = new ObservableCollection<TeamModel>(result);
                }
            }
        }

        public async Task<bool> CreateAccount()
        {
            // Title and Phone are optional. A team must be chosen, which in turn needs a league.
            if (string.IsNullOrWhiteSpace(FirstName) || string.IsNullOrWhiteSpace(LastName) || string.IsNullOrWhiteSpace(Email) || SelectedTeam == null)
            {
                await _notifications.ShowMessage(Master.Error_RequiredField, Master.Error);
                return false;
            }

            var result = await _dataService.CreateFilmExchangeAccount(FirstName, LastName, Email, SelectedTeam.TeamID, Title, Phone, _accessCode);

            // A null result means success. Any non-null string is treated as an error message, and
            // an empty one is replaced by the generic error text.
            if (result == null)
            {
                return true;
            }

            await _notifications.ShowMessage(result == string.Empty ? Master.Error : result, Master.Error);
            return false;
        }
    }
}
