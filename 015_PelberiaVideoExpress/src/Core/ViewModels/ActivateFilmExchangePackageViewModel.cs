/*
 * A view model that checks a typed access code with the data service, loads the leagues tied to
 * that code and reports back through an ActivateFilmExchangeResult. The data service and
 * notification service are fetched from the Splat locator in the constructor.
 * ActivateFilmExchangeInvite reads AccessCode, shows an error message when the service rejects the
 * code, and otherwise fills the result with the filtered league list and sets Close and
 * ShowCreate.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using Pelberia.VideoExpress.Model.Interfaces;
using ReactiveUI;
using Splat;
using Pelberia.Common.Services;
using Pelberia.VideoExpress.Model.Models;

namespace Pelberia.VideoExpress.Core.ViewModels
{
    public sealed class ActivateFilmExchangeInviteViewModel : ReactiveObject
    {
        private readonly IDataService _dataService;
        private readonly INotificationService _notifications;

        /// <summary>
        /// Both services are resolved once, here, so they must already be registered with the
        /// locator when the view model is created.
        /// </summary>
        public ActivateFilmExchangeInviteViewModel()
        {
            _dataService = Locator.Current.GetService<IDataService>();
            _notifications = Locator.Current.GetService<INotificationService>();
        }

        private string _AccessCode;
        public string AccessCode
        {
            get => _AccessCode;
            set => this.RaiseAndSetIfChanged(ref _AccessCode, value);
        }

        private string _Email;
        public string Email
        {
            get => _Email;
            set => this.RaiseAndSetIfChanged(ref _Email, value);
        }

        private string _Password;
        public string Password
        {
            get => _Password;
            set => this.RaiseAndSetIfChanged(ref _Password, value);
        }

        /// <summary>
        /// Every early exit returns a fresh result with Close and ShowCreate false and AccessCode
        /// and Leagues null; only a non-null league list yields a filled result.
        /// </summary>
        public async Task<ActivateFilmExchangeResult> ActivateFilmExchangeInvite()
        {
            ActivateFilmExchangeResult result = new ActivateFilmExchangeResult();

            // A null, empty or whitespace-only code returns at once, with no service call and no
            // message.
            if (string.IsNullOrWhiteSpace(AccessCode))
            {
                return result;
            }

            if (!await _dataService.CheckFilmExchangeInvite(AccessCode))
            {
                await _notifications.ShowMessage(Resources.Master.Error_AccessCodeInvalid, Resources.Master.Error);
                return result;
            }

            List<LeagueModel> leagues = await _dataService.GetFilmExchangeLeagues(AccessCode);

            if (leagues != null) //this should never be null, but just in case...
            {
                // Leagues whose LeagueID is 1 are dropped; for example, IDs 1, 5 and 9 leave 5 and
                // 9. An empty list still gives Close true, with an empty Leagues.
                List<LeagueModel> validLeagues = leagues.Where(x => x.LeagueID != 1u).ToList();

                result.Close = true;
                result.AccessCode = AccessCode;
                result.Leagues = validLeagues;
                result.ShowCreate = true;
                return result;
            }
            return result;
        }
    }

    public class ActivateFilmExchangeResult
    {
        public bool Close { get; set; }
        public bool ShowCreate { get; set; }
        public string AccessCode { get; set; }
        public List<LeagueModel> Leagues { get; set; }
    }
}
