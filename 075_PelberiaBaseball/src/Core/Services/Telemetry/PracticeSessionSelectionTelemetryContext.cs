/*
 * Carries the details passed to ISingleGameTelemetry.TrackPracticeSessionSelected when a practice
 * session is selected. These are the data source type, league, season, selected team, the session,
 * the current user, and whether video is opened. Every property is init-only and optional.
 */
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Baseball.Core.Services.Telemetry;

namespace Pelberia.Baseball.Core.Services.Telemetry;

public sealed class PracticeSessionSelectionTelemetryContext
{
    public DataSourceType DataSourceType { get; init; }

    public League League { get; init; }

    public Season Season { get; init; }

    public Team SelectedTeam { get; init; }

    public PracticeSession Session { get; init; }

    public Pelberia.Baseball.Model.User CurrentUser { get; init; }

    public bool OpenVideo { get; init; }
}
