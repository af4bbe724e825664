/*
 * Picks which built-in announcements to show for the current sport, subscription level and time,
 * and passes each one to the UI by raising an event that matches its type. TryShowAnnouncements
 * reads the set of already-shown ids from user options, filters CurrentAnnouncements and raises
 * one event per match. Each event carries an OnDismiss callback that adds the id to the options
 * and saves them, so later calls skip it. An id is recorded only on dismissal, so calling again
 * before the user dismisses raises the same event again.
 */
using System.Collections.Immutable;
using System.Runtime.InteropServices;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Enums;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.Services.Interfaces;

namespace Pelberia.Editor.ViewModel.Services;

public class AnnouncementService : IAnnouncementService
{
    private readonly IUserConfigurationService _userConfigurationService;
    private readonly IEventManager _eventManager;

    /// <summary>
    /// The getter builds a new array on every access. The ids double as keys in
    /// ShownAnnouncementIds, so renaming one makes it reappear for users who already dismissed it.
    /// MinValue and MaxValue give the what's-new entry no date limit.
    /// </summary>
    public IEnumerable<Announcement> CurrentAnnouncements => new Announcement[]
    {
        new ImageAnnouncement(
            "Editor_Max_Trial_2026-03",
            new(2026, 3, 16, 0, 0, 0, DateTimeKind.Local),
            new(2026, 5, 14, 0, 0, 0, DateTimeKind.Local),
            "announcement.png",
            ImmutableCollectionsMarshal.AsImmutableArray([ "Basketball" ]),
            ImmutableCollectionsMarshal.AsImmutableArray([ SubscriptionLevel.MaxTrial ])),
        new ImageAnnouncement(
            "Editor_Max_Trial_2026-05",
            new(2026, 5, 15, 0, 0, 0, DateTimeKind.Local),
            new(2026, 5, 31, 0, 0, 0, DateTimeKind.Local),
            "announcement2.png",
            ImmutableCollectionsMarshal.AsImmutableArray([ "Basketball" ]),
            ImmutableCollectionsMarshal.AsImmutableArray([ SubscriptionLevel.MaxTrial ])),
        new TextAnnouncement(
            "Basketball_Promo_2024-11",
            new(2024, 11, 26, 0, 0, 0, DateTimeKind.Local),
            new(2025, 1, 15, 0, 0, 0, DateTimeKind.Local),
            """
            Watch video and create edits on the go with Contoso Clips 2.0!
            
            Our new release introduces scrubbing, zoom, and one-touch clip copying. Downloading is available for offline work.
            
            Find the app under "Contoso Clips" in the App Store or Google Play Store.
            """,
            ImmutableCollectionsMarshal.AsImmutableArray([ "Basketball" ]),
            ImmutableArray<SubscriptionLevel>.Empty),
        new WhatsNewAnnouncement(
            "Version 14.4",
            DateTime.MinValue,
            DateTime.MaxValue,
            ImmutableArray<string>.Empty,
            ImmutableArray<SubscriptionLevel>.Empty)
    };

    public Func<Announcement, bool>? CustomFilter { get; set; }

    public AnnouncementService(IUserConfigurationService userConfigurationService, IEventManager eventManager)
    {
        _userConfigurationService = userConfigurationService;
        _eventManager = eventManager;
    }

    /// <summary>
    /// Returns at once when the user is not authenticated. Otherwise it raises zero or more events
    /// in the order of CurrentAnnouncements, and each event is built only from the passed-in
    /// arguments and the stored options.
    /// </summary>
    public void TryShowAnnouncements(bool userAuthenticated, string selectedSport, SubscriptionLevel selectedSubscriptionLevel, DateTime now)
    {
        if (!userAuthenticated)
        {
            return;
        }

        // A null set counts as empty, so a user with no saved ids sees every announcement that
        // passes the other tests.
        var shownAnnouncementIds = _userConfigurationService.Options.Current.ViewOptions.ShownAnnouncementIds ?? ImmutableHashSet<string>.Empty;

        // Keeps an announcement only if its id has not been shown, its sport and level scopes pass
        // AnyOrEmpty for the selected values, and now passes DateBetween for its window.
        CurrentAnnouncements.Where(announcement =>
                !shownAnnouncementIds.Contains(announcement.Id)
                && announcement.SpecificSportIds.AnyOrEmpty(sportId => sportId == selectedSport)
                && announcement.SpecificScopeSubscriptionLevels.AnyOrEmpty(subscriptionLevel => subscriptionLevel == selectedSubscriptionLevel)
                && now.DateBetween(announcement.StartDate, announcement.EndDate))
            .ForEach(announcement =>
            {
                // Dispatches on the runtime type. A new Announcement subtype added to the list
                // without a case here throws from inside the loop.
                switch (announcement)
                {
                    case ImageAnnouncement imageAnnouncement:
                        // The lambda captures this announcement, so dismissing it records exactly
                        // this id.
                        _eventManager.Raise<OpenImageAnnouncementEvent, OpenImageAnnouncementEventArgs>(new OpenImageAnnouncementEventArgs
                        {
                            ImageName = imageAnnouncement.ImageName,
                            OnDismiss = () => SaveToOptions(imageAnnouncement)
                        });
                        break;
                    case TextAnnouncement textAnnouncement:
                        _eventManager.Raise<ApplicationNotificationEvent, ApplicationNotificationEventArgs>(new ApplicationNotificationEventArgs
                        {
                            Message = textAnnouncement.Message,
                            OnDismiss = () => SaveToOptions(textAnnouncement)
                        });
                        break;
                    case WhatsNewAnnouncement whatsNewAnnouncement:
                        _eventManager.Raise<OpenLearningPaneEvent, OpenLearningPaneEventArgs>(new OpenLearningPaneEventArgs
                        {
                            OnDismiss = () => SaveToOptions(whatsNewAnnouncement)
                        });
                        break;
                    default:
                        throw new ArgumentOutOfRangeException($"Unhandled type {announcement}");
                }
            });
    }

    /// <summary>
    /// Updates the in-memory view options first, so the SaveViewOptions call that follows writes
    /// the new id. It returns the save task to whoever invokes OnDismiss.
    /// </summary>
    private Task SaveToOptions(Announcement announcement)
    {
        _userConfigurationService.Options.Current.Update(viewOptions =>
        {
            // Adding to an immutable set returns a new set, which is then stored back. A duplicate
            // id leaves the set unchanged, and a null set starts from empty.
            viewOptions.ShownAnnouncementIds = (viewOptions.ShownAnnouncementIds ?? ImmutableHashSet<string>.Empty).Add(announcement.Id);
        });
        return _userConfigurationService.SaveViewOptions();
    }
}
