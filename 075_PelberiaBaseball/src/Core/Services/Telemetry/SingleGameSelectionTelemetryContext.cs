/*
 * Carries the details passed to ISingleGameTelemetry.TrackGameSelected when a single game is
 * selected. These are the data source type, league, season, the selected and opponent teams, the
 * game and the current user.
 */
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Core.Services.Telemetry;

namespace Pelberia.Baseball.Core.Services.Telemetry;

public sealed class SingleGameSelectionTelemetryContext
{
    public DataSourceType DataSourceType { get; init; }

    public League League { get; init; }

    public Season Season { get; init; }

    public Team SelectedTeam { get; init; }

    public Team OpponentTeam { get; init; }

    public Game Game { get; init; }

    public Pelberia.Baseball.Model.User CurrentUser { get; init; }
}
