/*
 * Declares the window and dialog operations the app uses: opening film exchange invite views,
 * asking for a rip directory, time zone or sport, showing the about view, and activating the main
 * window.
 */
using Pelberia.VideoExpress.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pelberia.VideoExpress.Services
{
    public interface IAppWindowManager
    {
        void OpenActivateFilmExchangeInvite();
        void OpenAttachFilmExchangeInvite();
        /// <summary>
        /// The result is a tuple with a changed flag and the directory value.
        /// </summary>
        Task<(bool changed, string directoy)> ShowChangeRipDirectoryDialog(bool ripOn, string ripDirectory);
        Task<TimeZoneInfo> ShowChangeTimeZoneDialog(IEnumerable<TimeZoneInfo> timeZones, TimeZoneInfo selectedTimeZone);
        Task ShowAbout();
        Task ActivateMainWindow(bool force);
        Task<Sport> ShowSportSelectionDialog(IEnumerable<Sport> sports, Sport defaultSelectedSport);
    }
}
