using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Services;
using System.Threading.Tasks;
using Syn = Pelberia.Common.Services;

namespace Pelberia.VideoExpress.Core
{
    /// <summary>
    /// Contains extension methods that apply to the Core namespace.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Used to change the Rip Directory.
        /// </summary>
        /// <param name="userPrefs">An instance of the type being extended.</param>
        /// <param name="uploadService">An instance of the upload service.</param>
        /// <param name="windowManager">An instance of the window manager service.</param>
        /// <param name="notifications">An instance of the notification service.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        internal static async Task ChangeRipDirectory(this IUserPreferencesService userPrefs, IUploadService uploadService, IAppWindowManager windowManager, Syn.INotificationService notifications)
        {
            // The folder cannot change while the upload service reports it in use.
            if (!uploadService.CanChangeRipDirectory())
            {
                await notifications.ShowCustomMessage("You cannot change the Rip Directory while it is in use.  Make sure the rip directory is empty, then try again.", "Cannot change Rip Directory",
                    Syn.MessageButtons.OK, Syn.MessageIcon.Error);
                return;
            }
            // The first item is the rip-files checkbox state and the second is the chosen folder.
            var tuple = await windowManager.ShowChangeRipDirectoryDialog(userPrefs.RipFiles, userPrefs.RipDirectory);
            if (tuple.Item1)
            {
                // Checked with no folder: returns with neither preference changed.
                if (string.IsNullOrEmpty(tuple.Item2))
                {
                    return;
                }
                // The new folder must pass the upload service's validity check, which the message
                // reports as requiring it to be empty.
                if (!uploadService.IsValidRipDirectory(tuple.Item2))
                {
                    await notifications.ShowCustomMessage("Selected directory must be empty.", "Cannot change Rip Directory",
                        Syn.MessageButtons.OK, Syn.MessageIcon.Error);
                    return;
                }
                //  valid ripdirectory
                userPrefs.RipDirectory = tuple.Item2;
                // Set after the folder, so RipFiles is true only once a valid folder has been
                // stored.
                userPrefs.RipFiles = true;
            }
            else
            {
                // ok but not checked - do not rip files
                userPrefs.RipFiles = false;
            }
        }

        /// <summary>
        /// Used to change the time zone.
        /// </summary>
        /// <param name="timeZoneService">An instance of a time zone service.</param>
        /// <param name="windowManager">An instance of a window manager service.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        internal static async Task ChangeTimeZone(this ITimeZoneService timeZoneService, IAppWindowManager windowManager)
        {
            // A null result means the dialog was cancelled and the current zone is kept.
            var tz = await windowManager.ShowChangeTimeZoneDialog(timeZoneService.TimeZones, timeZoneService.DisplayTimeZone);
            if (tz == null)
                return;
            timeZoneService.DisplayTimeZone = tz;
        }
    }
}
