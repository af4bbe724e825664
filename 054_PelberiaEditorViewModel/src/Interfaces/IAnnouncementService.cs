/*
 * Shows announcements when they apply, given whether the user is authenticated, the selected
 * sport, the subscription level and a current time passed in by the caller, and exposes the
 * announcements currently held.
 */
using Pelberia.Editor.ViewModel.Services;
using Pelberia.Editor.Model.Enums;

namespace Pelberia.Editor.ViewModel.Interfaces
{
    public interface IAnnouncementService
	{
        void TryShowAnnouncements(bool userAuthenticated, string selectedSport, SubscriptionLevel selectedSubscriptionLevel, DateTime now);
        IEnumerable<Announcement> CurrentAnnouncements { get; }
    }
}
