/*
 * Records telemetry when a single game or practice session is selected and when the user takes
 * actions. Every public method returns at once if telemetry is disabled or the context lacks its
 * key object. A game selection is fire-and-forget: TrackGameSelected starts TrackGameSelectedAsync
 * without awaiting it. That method resolves a scouting type, then passes identifiers to
 * TelemetrySingleGameEvents and logs any failure as a warning. A practice selection first sets the
 * view context, then records either a play-video user action or a viewed event.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Baseball.Core.Services.Scouting;
using Pelberia.Baseball.Core.Services.Telemetry;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Infrastructure.Telemetry;

namespace Pelberia.Baseball.App.Services.Telemetry;

public sealed class SingleGameTelemetry : ISingleGameTelemetry
{
    private readonly IDataService _dataService;
    private readonly IScoutingTypeMapper _scoutingTypeMapper;
    private readonly IScoutingUserContext _scoutingUserContext;
    /// <summary>
    /// Supplies the user's own team schedule, keyed by user, team and season, for scouting-type
    /// resolution.
    /// </summary>
    private readonly ITeamScheduleCache _teamScheduleCache;

    public SingleGameTelemetry(
        IDataService dataService,
        IScoutingTypeMapper scoutingTypeMapper,
        IScoutingUserContext scoutingUserContext,
        ITeamScheduleCache teamScheduleCache)
    {
        // All four dependencies are required, so a null argument fails at construction instead of
        // later inside the untracked async path.
        _dataService = dataService ?? throw new ArgumentNullException(nameof(dataService));
        _scoutingTypeMapper = scoutingTypeMapper ?? throw new ArgumentNullException(nameof(scoutingTypeMapper));
        _scoutingUserContext = scoutingUserContext ?? throw new ArgumentNullException(nameof(scoutingUserContext));
        _teamScheduleCache = teamScheduleCache ?? throw new ArgumentNullException(nameof(teamScheduleCache));
    }

    public void TrackGameSelected(SingleGameSelectionTelemetryContext? context)
    {
        if (!TelemetrySettings.IsTelemetryEnabled || context?.Game is null)
        {
            return;
        }

        // The task is discarded, so the caller returns before any schedule lookup.
        // TrackGameSelectedAsync catches its own exceptions, so a failure does not escape to the
        // caller.
        _ = TrackGameSelectedAsync(context);
    }

    public void TrackPracticeSessionSelected(PracticeSessionSelectionTelemetryContext? context)
    {
        if (!TelemetrySettings.IsTelemetryEnabled || context?.Session is null)
        {
            return;
        }

        var session = context.Session;
        // Each value falls back from the context to the session itself. For example, a null
        // context.League uses session.Season.League. If both are null, null id and name are passed
        // on.
        var league = context.League ?? session.Season?.League;
        var season = context.Season ?? session.Season;
        var team = context.SelectedTeam ?? session.HomeTeam?.Team;
        var sessionType = UserActionTelemetryFormatters.FormatPracticeSessionType(session.PracticeType);

        // The view context is set before either branch, so it is in place whichever event is
        // recorded next.
        TelemetrySingleGameEvents.SetPracticeSessionViewContext(
            context.DataSourceType.ToString(),
            league?.Id.Id,
            league?.Name,
            season?.Id.Id,
            season?.Name,
            team?.Id.Id,
            team?.Name,
            session.Id.Id,
            sessionType);

        // Opening video records a play-video user action through TrackUserAction instead of the
        // viewed event. The return keeps the two from both being recorded.
        if (context.OpenVideo)
        {
            TrackUserAction(new UserActionTelemetryContext
            {
                ActivityName = "playVideoFromList",
                Description = "User clicked play video on practice session list",
                ActionContext = sessionType,
                ViewArea = "SinglePractice"
            });
            return;
        }

        TelemetrySingleGameEvents.TrackPracticeSessionViewed(sessionType);
    }

    internal async Task TrackGameSelectedAsync(SingleGameSelectionTelemetryContext context)
    {
        try
        {
            // The try covers both the schedule lookup and the event call, so a failure in either
            // only logs a warning.
            var scoutingType = await ResolveScoutingTypeAsync(context).ConfigureAwait(false);
            TelemetrySingleGameEvents.TrackGameSelected(
                context.DataSourceType.ToString(),
                context.League?.Id.Id,
                context.League?.Name,
                context.Season?.Id.Id,
                context.Season?.Name,
                context.SelectedTeam?.Id.Id,
                context.SelectedTeam?.Name,
                context.Game.Id.Id,
                scoutingType);
        }
        catch (Exception exception)
        {
            Serilog.Log.Warning(exception, "Failed to track single game selection telemetry.");
        }
    }

    public void TrackUserAction(UserActionTelemetryContext? context)
    {
        if (!TelemetrySettings.IsTelemetryEnabled || context is null)
        {
            return;
        }

        TelemetrySingleGameEvents.TrackUserAction(
            context.ActivityName,
            context.Description,
            context.ActionContext,
            context.ViewArea);
    }

    private async Task<string> ResolveScoutingTypeAsync(SingleGameSelectionTelemetryContext context)
    {
        var user = context.CurrentUser;
        var league = context.League;
        var season = context.Season;
        var selectedTeam = context.SelectedTeam;

        // Missing context falls back to MyTeam without touching the cache. For example, a
        // selection with no selected team reports "MyTeam".
        if (user is null || selectedTeam is null || league is null || season is null)
        {
            return ScoutingType.MyTeam.ToString();
        }

        // A user with no team has no schedule of their own to compare against, so the result is
        // also MyTeam.
        if (user.TeamId.IsEmpty)
        {
            return ScoutingType.MyTeam.ToString();
        }

        // The lambda fetches the user's own team schedule for the selected season.
        // CancellationToken.None means nothing here can cancel the lookup.
        var mySchedule =
            await _teamScheduleCache.GetOrAddAsync(
                    user.Id.Id,
                    user.TeamId.Id,
                    season.Id.Id,
                    ct => _dataService.Games.GetTeamSchedule(user.TeamId, season.Id, ct),
                    CancellationToken.None)
                .ConfigureAwait(false);

        // Combines the user, the conference and league context, the selected league and team, and
        // the user's schedule, so the mapper can tell what kind of scouting this is.
        var scoutingContext = ScoutingContext.CreateForSingleGame(
            user,
            _scoutingUserContext,
            league.Id,
            selectedTeam.Id,
            mySchedule);

        // The mapped enum's name is the string reported as the scouting type.
        return _scoutingTypeMapper.Map(scoutingContext).ToString();
    }
}
