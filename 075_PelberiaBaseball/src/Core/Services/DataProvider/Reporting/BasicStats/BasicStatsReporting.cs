/*
 * Builds the basic-stats report from three sub-reporters: plate appearance, pitch boxscore and
 * event boxscore. All three are created together and share one filter, progress reporter, client
 * and time-zone provider. GetReport loads each sub-reporter's data in turn, has each fill its own
 * report model, and merges their rows into one report. GetPitchAssets sends a row back to the
 * sub-reporter that matches the kind of identifier the row carries.
 */
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Client;
using Pelberia.Common;
using LanvaLix;
using LanvaLix.Baseball.Consolidated.Reports;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DataFilter = Pelberia.Baseball.Model.DataFilters.DataFilter;

namespace Pelberia.Baseball.Core.Services.DataProvider.Reporting.BasicStats
{
    public class BasicStatsReporting : IDataReport
    {
        private readonly IProgress<string> _progressReporter;
        private readonly DataFilter _filter;
        private readonly BasicStatsPlateAppearanceReporting _plateAppearance;
        private readonly BasicStatsPitchBoxscoreReporting _pitchBoxscore;
        private readonly BasicStatsEventBoxscoreReporting _eventBoxscore;

        public BasicStatsReporting(DataFilter filter, IProgress<string> progressReporter, IPelberiaClient client, ITimeZonesProvider timeZonesProvider)
        {
            _progressReporter = progressReporter;
            _filter = filter;

            // All three sub-reporters get the same filter and progress sink, so their progress
            // messages all reach the one reporter passed in here.
            _plateAppearance = new BasicStatsPlateAppearanceReporting(_filter, _progressReporter, client, timeZonesProvider);
            _pitchBoxscore = new BasicStatsPitchBoxscoreReporting(_filter, _progressReporter, client, timeZonesProvider);
            _eventBoxscore = new BasicStatsEventBoxscoreReporting(_filter, _progressReporter, client, timeZonesProvider);
        }

        public async Task<IEnumerable<VideoAsset>> GetPitchAssets(object result, object column)
        {
            if (result == null)
                throw new ArgumentNullException(nameof(result));

            // Dispatch uses the simple name of the identifier's runtime type. A result that is not
            // a BasicStatsReportResult fails on the cast with InvalidCastException.
            switch (((BasicStatsReportResult)result).PitchReportId.GetType().Name)
            {
                case nameof(LanvaLix.Baseball.PitchReportId):
                    return await _plateAppearance.GetPitchAssets(result, column);

                case nameof(LanvaLix.Baseball.PitchBoxscoreId):
                    return await _pitchBoxscore.GetPitchAssets(result, column);

                case nameof(LanvaLix.Baseball.EventBoxscoreId):
                    return await _eventBoxscore.GetPitchAssets(result, column);

                default:
                    // Any other identifier type returns an empty asset list instead of an error.
                    return await Task.FromResult(Enumerable.Empty<VideoAsset>());
            }
        }

        public async Task<IReportData> GetReport()
        {
            if (_plateAppearance == null)
                throw new ArgumentNullException(nameof(_plateAppearance));
            if (_pitchBoxscore == null)
                throw new ArgumentNullException(nameof(_pitchBoxscore));
            if (_eventBoxscore == null)
                throw new ArgumentNullException(nameof(_eventBoxscore));

            // Progress is reported once before all three loads and once before model building, and
            // a null progress reporter is skipped.
            _progressReporter?.Report(BusyIndicator.LoadingReportData);
            // The three loads are awaited one after another, not in parallel.
            var plateAppearanceModel = await _plateAppearance.GetReportData();
            List<PitchBoxscoreReportResult> pitchBoxscoreModel = await _pitchBoxscore.GetReportData();
            List<EventBoxscoreReportResult> eventBoxscoreModel = await _eventBoxscore.GetReportData();

            _progressReporter?.Report(BusyIndicator.BuildingReportModel);
            // Only the Results of each sub-report are copied. The combined report is built from
            // the shared filter, so nothing else in the sub-reports carries over.
            BasicStatsReport report = new BasicStatsReport(_filter);
            BasicStatsReport plateAppearanceReport = _plateAppearance.FillReportModel(plateAppearanceModel);
            BasicStatsReport pitchBoxscoreReport = _pitchBoxscore.FillReportModel(pitchBoxscoreModel);
            BasicStatsReport eventBoxscoreReport = _eventBoxscore.FillReportModel(eventBoxscoreModel);

            // Rows come in a fixed order: plate appearance, then pitch boxscore, then event
            // boxscore.
            report.Results.AddRange(plateAppearanceReport.Results);
            report.Results.AddRange(pitchBoxscoreReport.Results);
            report.Results.AddRange(eventBoxscoreReport.Results);

            return report;
        }

        public async Task<IEnumerable<VideoAsset>> GetPitchAssetsList(object result, object column)
        {
            // Returns exactly what GetPitchAssets returns for the same arguments.
            return await GetPitchAssets(result, column);
        }
    }
}
