/*
 * Times a tagging report load and logs the team and filter ids, the defensive flag, the reports
 * set key, the elapsed milliseconds and the row count. The message prefix is chosen by whoever
 * creates the counter.
 */
using System.Diagnostics;
using System.Linq;
using Serilog;
using TelvaRia.Model;
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.Reporting;

namespace TelvaRia.Data.Services.Performance
{
    public class ReportsPerformanceCounter : PerformanceCounterBase<TaggingReport>, IReportsPerformanceCounter
    {
        private readonly string _reportsSetKey;
        private readonly TeamFilterSelectionState _teamSelectionState;

        private readonly string _messageTemplate;

        public ReportsPerformanceCounter(TeamFilterSelectionState teamSelectionState, string reportsSetKey, string messageTemplateBase)
        {
            _reportsSetKey = reportsSetKey;
            _teamSelectionState = teamSelectionState;

            // The full template is built once here, because the prefix stays fixed for the
            // counter's lifetime.
            _messageTemplate = GetMessageTemplate(messageTemplateBase);
        }

        protected override int GetRowsCount(TaggingReport taggingReport)
        {
            if (taggingReport == null)
            {
                return 0;
            }

            // Rows are the summed counts of every entry's Value, and a null Value counts as zero.
            // For example, one entry holding 3 items and one holding null give 3.
            return taggingReport.Sum(rd => rd.Value?.Count() ?? 0);
        }

        protected override void LogPerformance(int rowsCount, Stopwatch stopWatch)
        {
            // The ten arguments match the template's ten placeholders in order.
            Log.Information(_messageTemplate, GetIid(_teamSelectionState.TeamId), GetIid(_teamSelectionState.LeagueId), GetIid(_teamSelectionState.SeasonId), GetIid(_teamSelectionState.CompetitionId), GetIid(_teamSelectionState.DivisionId), GetIid(_teamSelectionState.ConferenceId), _teamSelectionState.Defensive, _reportsSetKey, stopWatch.ElapsedMilliseconds, rowsCount);
        }

        private static string GetMessageTemplate(string messageTemplateBase)
        {
            return $"{messageTemplateBase} for team: {{teamIid}}, league: {{leagueIid}}, season: {{seasonIid}}, competition: {{competitionIid}}, division: {{divisionIid}}, conference: {{conferenceIid}}, defensive: {{defensive}} and reports set: {{reportsSet}} took {{loadTimeMs}} ms. Fetched {{reportsCount}} rows.";
        }
    }
}
