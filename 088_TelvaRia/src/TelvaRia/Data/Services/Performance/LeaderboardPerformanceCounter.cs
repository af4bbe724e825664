/*
 * Times a leaderboard load and logs it through Serilog with the number of requested teams, the
 * report type, each filter id from the team selection, the defensive flag, the elapsed
 * milliseconds and the number of reports fetched.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Serilog;
using TelvaRia.Model;
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.Reporting;

namespace TelvaRia.Data.Services.Performance
{
    public class LeaderboardPerformanceCounter : PerformanceCounterBase<IReadOnlyCollection<CustomReport>>, ILeaderboardPerformanceCounter
    {
        /// <summary>
        /// Doubled braces in these interpolated strings become single braces, so Serilog sees named
        /// placeholders. These bind to the Log.Information arguments by position, so the argument
        /// order must match the placeholder order.
        /// </summary>
        private const string MessageTemplate = $"Loading Leaderboard data for {{teamsCount}} teams, reportType: {{reportType}}, " +
                                               $"league: {{leagueIid}}, season: {{seasonIid}}, competition: {{competitionIid}}, division: {{divisionIid}}, conference: {{conferenceIid}}, defensive: {{defensive}} " +
                                               $"took {{loadTimeMs}} ms. Fetched {{reportsCount}} rows.";
        private readonly int _teamIdsCount;
        private readonly ReportType _reportType;
        private readonly TeamFilterSelectionState _teamSelectionState;

        public LeaderboardPerformanceCounter(IReadOnlyCollection<uint> teamIds, ReportType reportType, TeamFilterSelectionState teamSelectionState)
        {
            // Only the count is kept, so later changes to the collection do not affect the logged
            // number.
            _teamIdsCount = teamIds.Count;
            _reportType = reportType;
            _teamSelectionState = teamSelectionState;
        }

        protected override int GetRowsCount(IReadOnlyCollection<CustomReport> taggingReport)
        {
            // A null result is logged as zero rows instead of throwing.
            if (taggingReport == null)
            {
                return 0;
            }

            return taggingReport.Count;
        }

        protected override void LogPerformance(int rowsCount, Stopwatch stopWatch)
        {
            Log.Information(MessageTemplate, _teamIdsCount, _reportType, GetIid(_teamSelectionState.LeagueId), GetIid(_teamSelectionState.SeasonId), GetIid(_teamSelectionState.CompetitionId), GetIid(_teamSelectionState.DivisionId), GetIid(_teamSelectionState.ConferenceId), _teamSelectionState.Defensive, stopWatch.ElapsedMilliseconds, rowsCount);
        }
    }
}
