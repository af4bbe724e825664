/*
 * Announcement variant whose content is a fixed text message. It is shown by publishing an
 * application notification event through the event manager rather than by opening a dialog. The
 * constructor builds the announcement once and keeps it both as CurrentAnnouncement and in a typed
 * field, because the message text is only reachable through the TextAnnouncement type. Its
 * last-shown id is read from and written to LastShownTextAnnouncementId.
 */
using System;
using System.Threading.Tasks;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Interfaces;

namespace Pelberia.Editor.ViewModel.Services;

public class TextAnnouncementService : AnnouncementService, ITextAnnouncementService
{
    private readonly IEventManager _eventManager;
    /// <summary>
    /// Same object as CurrentAnnouncement, held with its concrete type so ShowCurrentAnnouncement
    /// can read Message without a cast.
    /// </summary>
    private readonly TextAnnouncement _textAnnouncement;

    public TextAnnouncementService(IUserConfigurationService userConfigurationService,
        IDialogService dialogService,
        IEventManager eventManager)
        : base(userConfigurationService, dialogService)
    {
        _eventManager = eventManager;
        _textAnnouncement = new TextAnnouncement(
            "Basketball_Promo_2024-11",
            new DateTime(2024, 11, 26, 0, 0, 0, DateTimeKind.Local),
            new DateTime(2025, 1, 15, 0, 0, 0, DateTimeKind.Local),
            "Watch video and create edits on the go with Pelberia Sports Mobile 2.0!\n\nOur new release introduces scrubbing, zoom, and one-touch clip copying. Downloading is available for offline work.\n\nFind the app under \"Pelberia Sports\" in the App Store or Google Play Store.");
        CurrentAnnouncement = _textAnnouncement;
    }

    protected override Task ShowCurrentAnnouncement()
    {
        _eventManager.GetEvent<ApplicationNotificationEvent>().Publish(
            new ApplicationNotificationEventArgs
            {
                Message = _textAnnouncement.Message
            });
        // The publish happens before returning, so an already completed task is returned.
        return Task.CompletedTask;
    }


    protected override void UpdateViewOptions(ViewOptions viewOptions)
    {
        viewOptions.LastShownTextAnnouncementId = CurrentAnnouncement.Id;
    }

    protected override string GetLastShownAnnouncementId()
    {
        return UserConfigurationService.Options.Current.ViewOptions.LastShownTextAnnouncementId;
    }
}
