/*
 * Navigates to a team report or a player report. Each call takes uint season and competition ids,
 * a team or player id, an offensive flag and a PossessionOptions display choice.
 */
using TelvaRia.Core.ViewModels.Leaderboards;

namespace TelvaRia.Core.Services.Reporting;

public interface IReportsLinkNavigator
{
    void GoToTeamReport(
        uint seasonId,
        uint competitionId,
        uint teamId,
        bool offensive,
        PossessionOptions display);

    void GoToPlayerReport(
        uint seasonId,
        uint competitionId,
        uint playerId,
        bool offensive,
        PossessionOptions display);
}
