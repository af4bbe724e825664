/*
 * Carries one set of leaderboard filter choices in get-only properties that are set once in the
 * constructor: season, league, division, team, competition and conference. It also holds a minimum
 * possession count with its option, a display option and a report type.
 */
using TelvaRia.Model;
using TelvaRia.Model.Games;
using TelvaRia.Model.Reporting;

namespace TelvaRia.Core.ViewModels.Leaderboards;

public class LeaderboardsFilterState
{
    /// <summary>
    /// Stores each argument as given without any checks, so null or default values pass straight
    /// through to the properties.
    /// </summary>
    public LeaderboardsFilterState(EntityId season, EntityId league, EntityId division, Team team, EntityId competition, EntityId conference,
        int minPossessionsCount, PossessionOptions minPossessions, PossessionOptions display, ReportType reportType)
    {
        Season = season;
        League = league;
        Division = division;
        Team = team;
        Competition = competition;
        Conference = conference;
        MinPossessionsCount = minPossessionsCount;
        MinPossessions = minPossessions;
        Display = display;
        ReportType = reportType;
    }

    public EntityId Season { get; }

    public EntityId League { get; }

    public EntityId Division { get; }

    public Team Team { get; }

    public EntityId Competition { get; }

    public EntityId Conference { get; }

    public int MinPossessionsCount { get; }

    public PossessionOptions MinPossessions { get; }

    public PossessionOptions Display { get; }

    public ReportType ReportType { get; }
}
