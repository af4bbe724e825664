/*
 * Turns a team filter selection into display names. The shared All instances get fixed labels, and
 * an unset part gives null.
 */
using TelvaRia.Core.ViewModels.Filters.Team;
using TelvaRia.Model.Games;

namespace TelvaRia.Core.Extensions;

public static class TeamFilterSelectionExtensions
{
    /// <summary>
    /// League and season are read directly, so a null League or Season throws.
    /// </summary>
    public static string GetLeagueName(this TeamFilterSelection teamFilterSelection) => teamFilterSelection.League.Name;
    public static string GetSeasonName(this TeamFilterSelection teamFilterSelection) => teamFilterSelection.Season.Name;

    /// <summary>
    /// Checks reference identity against Team.All, so only that exact instance gets the All Teams
    /// label. The division, competition and conference getters below follow the same pattern.
    /// </summary>
    public static string GetTeamName(this TeamFilterSelection teamFilterSelection) => teamFilterSelection.Team switch
    {
        null => null,
        var team when ReferenceEquals(team, Team.All) => "All Teams",
        _ => teamFilterSelection.Team.Name
    };

    public static string GetDivisionName(this TeamFilterSelection teamFilterSelection) => teamFilterSelection.Division switch
    {
        null => null,
        var division when ReferenceEquals(division, Division.All) => "All Divisions",
        _ => teamFilterSelection.Division.Name
    };

    public static string GetCompetitonName(this TeamFilterSelection teamFilterSelection) => teamFilterSelection.Competition switch
    {
        null => null,
        var competition when ReferenceEquals(competition, Competition.All) => "All Competitions",
        _ => teamFilterSelection.Competition.Name
    };

    public static string GetConferenceName(this TeamFilterSelection teamFilterSelection) => teamFilterSelection.Conference switch
    {
        null => null,
        var conference when ReferenceEquals(conference, Conference.All) => "All Conferences",
        _ => teamFilterSelection.Conference.Name
    };
}
