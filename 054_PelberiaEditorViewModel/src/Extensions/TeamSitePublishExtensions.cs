/*
 * Runs the flow that publishes an edit to Team Site as a chain of awaited steps. It returns early
 * at each step that fails or is cancelled: the validity check, the media upload reminder, a dialog
 * prefilled from the edit or from an existing practice session, the publish call, and the result
 * message. Seasons of the logged-in user's league are loaded for the dialog and ordered by Iid,
 * highest first.
 */
using Splat;
using Pelberia.Data;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Messages;
using Pelberia.Editor.ViewModel.ViewModel.Dialogs;
using Pelberia.Data.Queries;
using Pelberia.Editor.ViewModel.Interfaces;
using LanvaLix.Editor;
using LanvaLix.Sport;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Pelberia.Editor.ViewModel.Extensions
{
    public static class TeamSitePublishExtensions
    {
        public static async Task PublishToTeamSiteWithDialog(this CustomerEditState editState, InfrastructureBroker infrastructureBroker, AppBroker appBroker, ITeamSitePublishService teamSitePublishService, IDataProvider dataProvider, IEditMediaUploadReminder mediaUploadReminder)
        {
            //check if edit has team site content
            if (!await teamSitePublishService.IsValidForPublish(editState))
            {
                await infrastructureBroker.DialogService.MessageBoxAsync("Publish Edit", "This box score cannot be published because it does not contain any tags for display on Team Site.");
                return;
            }

            string editId = editState.Data.Id;

            // The reminder may upload media before publishing goes on.
            var mediaUploadReminderResult = await mediaUploadReminder.RemindAndUploadWhenPublishing(editState);
            // A result without a value stops the flow here, and no message is shown.
            if (!mediaUploadReminderResult.HasValue)
            {
                return;
            }

            // Each dialog opened from here starts with "Practice" as its site display.
            var siteDisplay = "Practice";
            var editName = editState.Data.Title;
            var eventDate = editState.Data.Created.ToLocalTime();

            var seasons = await GetSeasonsByCurrentUserLeague(dataProvider);

            var practiceSession = await dataProvider.PracticeSessions.GetByEditId(editId);
            // When a practice session already exists for this edit, the dialog is opened in update
            // mode. The session's title and date then replace the edit's title and creation date
            // as the defaults.
            bool updatePractice = practiceSession != null;

            if (updatePractice)
            {
                editName = practiceSession.Title;
                eventDate = practiceSession.Date.ToLocalTime();
            }

            var vm = await infrastructureBroker.DialogService.NavigateToAsync(new PublishToTeamSiteDialogViewModel(infrastructureBroker, appBroker, updatePractice, (editId, editName, siteDisplay, eventDate, seasons.OrderByDescending(s => s.Iid))));
            // The dialog's fields hold the user's final values, so only an accepted dialog goes on
            // to publish.
            if (!vm.Accepted)
                return;

            // EventDate must have a value here, because .Value throws otherwise. The local date is
            // relabelled as UTC without conversion and then moved forward 12 hours, so a picked
            // date at 00:00 is sent as 12:00 UTC of the same day.
            var practiceSessionData = new PublishPracticeSessionData(
                Title: vm.EditName,
                //publish expects UTC date with 12h daylight time gap, `6 AM` local device eg.
                Date: DateTime.SpecifyKind(vm.EventDate.Value, DateTimeKind.Utc).AddHours(12),
                SiteDisplay: vm.SiteDisplay
            );

            //publish info to Team Site
            var published = await teamSitePublishService.Publish(editState, practiceSessionData);

            if (!published)
            {
                await infrastructureBroker.DialogService.MessageBoxAsync("Team Site Publish", "Editor has checked and there is no data from this edit to publish to Team Site.");
                return;
            }

            string[] buttons = ["View", "Close"];
            int? result = await infrastructureBroker.DialogService.MessageBoxAsync("Team Site Publish", "Data from edit has been published to Team Site.", buttons);
            // The returned value is an index into buttons, so 0 opens the practices page and 1 or
            // no value ends the flow.
            if (result.HasValue && buttons[result.Value] == "View")
            {
                appBroker.Application.NavigateToUri("https://apps.teamsite.example/basketball/practices");
            }
        }

        /// <summary>
        /// Gets the seasons of the league of the user that's logged in.
        /// </summary>
        /// <param name="dataProvider"></param>
        /// <returns></returns>
        private static async Task<List<Season>> GetSeasonsByCurrentUserLeague(IDataProvider dataProvider)
        {
            // The league id of the logged-in user selects which seasons are loaded.
            var currentUserLeague = (await dataProvider.User.GetUser()).League.Id;
            return await dataProvider.Common.GetSeasonsByLeague(currentUserLeague).ToList();
        }
    }
}
