/*
 * A routable ReactiveUI view model that links an access code to the current account through the
 * data service and then shows a message saying whether the link worked. Its services come from the
 * Splat locator at construction.
 */
using ReactiveUI;
using Splat;
using Pelberia.Common.Services;
using Pelberia.VideoExpress.Model.Interfaces;
using System.Threading.Tasks;

namespace Pelberia.VideoExpress.Core.ViewModels
{
    public class AttachFilmExchangeInviteViewModel : ReactiveObject, IRoutableViewModel
    {
        /// <summary>
        /// This is the fixed segment ReactiveUI routing uses for this view model.
        /// </summary>
        public string UrlPathSegment => "AttachFilmExchangeInvite";
        public IScreen HostScreen { get; }

        private string _AccessCode;
        public string AccessCode
        {
            get => _AccessCode;
            set => this.RaiseAndSetIfChanged(ref _AccessCode, value);
        }

        private readonly IDataService _dataService;
        private readonly INotificationService _notifications;

        public AttachFilmExchangeInviteViewModel()
        {
            _dataService = Locator.Current.GetService<IDataService>();
            _notifications = Locator.Current.GetService<INotificationService>();
        }

        /// <summary>
        /// AccessCode is passed on as it is, with no blank check. The message is awaited before the
        /// method returns true or false.
        /// </summary>
        public async Task<bool> AttachFilmExchangeInvite()
        {
            if (await _dataService.LinkFilmExchangeInviteToMyAccount(AccessCode))
            {
                await _notifications.ShowMessage(Resources.Master.Info_InviteLinked, Resources.Master.Info);
                return true;
            }
            else
            {
                await _notifications.ShowMessage(Resources.Master.Error_InviteNotLinked, Resources.Master.Error);
                return false;
            }
        }
    }
}
