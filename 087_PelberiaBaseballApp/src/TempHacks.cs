/*
 * Looks up drop-downs by name inside the given control and passes each one found a new
 * DropDownHelper through DropDownHelper's static setters, one method for the leagues, teams and
 * players drop-downs and one for the leagues and seasons drop-downs.
 */
using Avalonia.Controls;
using Avalonia.LogicalTree;

namespace Pelberia.Baseball.App;

public static class TempHacks
{
    public static void InitMaxHeightDefaultHack(Control control)
    {
        // A lookup that comes back null is skipped, so a missing drop-down leaves the others
        // unaffected.
        var leagues = control.Find<Pelberia.Controls.WatermarkDropDown>("leaguesDropDown");
        var teams = control.Find<Pelberia.Controls.SearchDropDown>("teamsDropDown");
        var players = control.Find<Pelberia.Controls.SearchDropDown>("playersDropDown");

        if (leagues != null)
        {
            // Each control gets its own DropDownHelper instance, so no instance is shared between
            // drop-downs.
            DropDownHelper.SetSetMaxHeightDefault(leagues, new DropDownHelper());
        }

        if (teams != null)
        {
            DropDownHelper.SetSetMaxHeightDefault(teams, new DropDownHelper());
        }

        if (players != null)
        {
            DropDownHelper.SetSetMaxHeightDefault(players, new DropDownHelper());
        }
    }

    public static void InitTabKeyHack(Control control)
    {
        var leagues = control.Find<Pelberia.Controls.WatermarkDropDown>("leaguesDropDown");
        var seasons = control.Find<Pelberia.Controls.WatermarkDropDown>("seasonsDropDown");

        if (leagues != null)
        {
            DropDownHelper.SetSetHackTabKey(leagues, new DropDownHelper());
        }

        if (seasons != null)
        {
            DropDownHelper.SetSetHackTabKey(seasons, new DropDownHelper());
        }
    }
}
