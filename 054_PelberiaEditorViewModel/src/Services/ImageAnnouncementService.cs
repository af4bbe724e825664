/*
 * Announcement variant that shows a fixed image announcement by navigating to the announcement
 * dialog. Its last-shown id is kept in the ViewOptions field LastShownAnnouncementId, apart from
 * the fields used by the text and what's-new variants, so each variant tracks its own id.
 */
using System;
using System.Threading.Tasks;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Interfaces;

namespace Pelberia.Editor.ViewModel.Services;

public class ImageAnnouncementService : AnnouncementService, IImageAnnouncementService
{
    public ImageAnnouncementService(IUserConfigurationService userConfigurationService, IDialogService dialogService)
        : base(userConfigurationService, dialogService)
    {
        CurrentAnnouncement = new ImageAnnouncement("Camera_Promo_2024-10",
            new DateTime(2024, 10, 08, 0, 0, 0, DateTimeKind.Local), new DateTime(2025, 10, 08, 0, 0, 0, DateTimeKind.Local), "announcement.png");
    }

    protected override async Task ShowCurrentAnnouncement()
    {
        await DialogService.NavigateToAsync<AnnouncementDialogViewModel>();
    }

    protected override void UpdateViewOptions(ViewOptions viewOptions)
    {
        // Writes to the same field that GetLastShownAnnouncementId reads, so these two overrides
        // stay paired.
        viewOptions.LastShownAnnouncementId = CurrentAnnouncement.Id;
    }

    protected override string GetLastShownAnnouncementId()
    {
        return UserConfigurationService.Options.Current.ViewOptions.LastShownAnnouncementId;
    }
}
