/*
 * Announcement variant for what's-new content. It is shown by raising an event that opens the
 * learning pane, and its announcement spans DateTime.MinValue to DateTime.MaxValue. Whether it is
 * shown depends only on the stored LastShownWhatsNewAnnouncementId differing from the current id.
 */
using System;
using System.Threading.Tasks;
using Serilog;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Interfaces;

namespace Pelberia.Editor.ViewModel.Services;

public class WhatsNewAnnouncementService : AnnouncementService, IWhatsNewAnnouncementService
{
    private readonly IEventManager _eventManager;
    
    public WhatsNewAnnouncementService(IUserConfigurationService userConfigurationService,
        IDialogService dialogService,
        IEventManager eventManager)
        : base(userConfigurationService, dialogService)
    {
        _eventManager = eventManager;
        CurrentAnnouncement = new WhatsNewAnnouncement("Version 13.1", DateTime.MinValue, DateTime.MaxValue);
    }

    protected override Task ShowCurrentAnnouncement()
    {
        _eventManager.Raise<OpenLearningPaneEvent>();
        return Task.CompletedTask;
    }

    protected override bool ShouldShowCurrentAnnouncement(string lastShownAnnouncement, string selectedSport,
        DateTime date)
    {
        // Sport and date are ignored. Any stored id other than the current one, including null,
        // yields true; once the current id is stored in the field that GetLastShownAnnouncementId
        // reads, this yields false.
        return lastShownAnnouncement != CurrentAnnouncement.Id;
    }

    protected override void UpdateViewOptions(ViewOptions viewOptions)
    {
        viewOptions.LastShownWhatsNewAnnouncementId = CurrentAnnouncement.Id;
    }

    protected override string GetLastShownAnnouncementId()
    {
        return UserConfigurationService.Options.Current.ViewOptions.LastShownWhatsNewAnnouncementId;
    }
}
