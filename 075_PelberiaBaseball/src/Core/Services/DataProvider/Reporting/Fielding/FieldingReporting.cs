/*
 * Assembles the full fielding report from four section reporters: overall, fielding type,
 * direction and extra effort. All four share one filter, progress reporter, client and time-zone
 * provider. GetReport awaits each section's data one after another, has each section turn its data
 * into a FieldingReport, and concatenates their rows in that fixed order into a new report.
 * GetPitchAssets routes a selected row to the section reporter that built it, sending rows with
 * certain report ids to the overall reporter instead.
 */
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Client;
using Pelberia.Common;
using LanvaLix.Baseball;
using ApiFieldingReportResult = LanvaLix.Baseball.Consolidated.Reports.FieldingReportResult;
using static Pelberia.Baseball.Model.DataPanel.FieldingRowGeneral;
using DataFilter = Pelberia.Baseball.Model.DataFilters.DataFilter;

namespace Pelberia.Baseball.Core.Services.DataProvider.Reporting.Fielding
{
    public class FieldingReporting : IDataReport
    {
        /// <summary>
        /// The Idd value that sends a FIELDINGTYPE row's video lookup to the overall reporter
        /// instead of the type reporter.
        /// </summary>
        private const int localFieldingTypeIdd = 3;
        /// <summary>
        /// The Idd value that does the same redirect for FIELDINGEXTRAEFFORT rows.
        /// </summary>
        private const int localFieldingExtraEffortIdd = 4;
        private readonly FieldingReportingFraction.FieldingOverallReporting _fieldingOverallReporting;
        private readonly Pelberia.Baseball.Core.Services.DataProvider.Reporting.Fielding.FieldingReportingFraction.FieldingFieldingTypeReporting _fieldingFieldingTypeReporting;
        private readonly Pelberia.Baseball.Core.Services.DataProvider.Reporting.Fielding.FieldingReportingFraction.FieldingDirectionReporting _fieldingDirectionReporting;
        private readonly Pelberia.Baseball.Core.Services.DataProvider.Reporting.Fielding.FieldingReportingFraction.FieldingExtraEffortReporting _fieldingExtraEffortReporting;
        /// <summary>
        /// May be null. Every call on it uses ?., so progress messages are simply skipped in that
        /// case.
        /// </summary>
        private readonly IProgress<string> _progressReporter;
        private readonly DataFilter _filter;
        /// <summary>
        /// Each section reporter is built once here and reused by every GetReport and
        /// GetPitchAssets call.
        /// </summary>
        public FieldingReporting(DataFilter filter, IProgress<string> progressReporter, ISynergyClient client,
            ITimeZonesProvider timeZonesProvider)
        {
            _progressReporter = progressReporter;
            _filter = filter;
            _fieldingOverallReporting = new FieldingReportingFraction.FieldingOverallReporting(_filter, _progressReporter, client, timeZonesProvider);
            _fieldingFieldingTypeReporting = new FieldingReportingFraction.FieldingFieldingTypeReporting(_filter, _progressReporter, client, timeZonesProvider);
            _fieldingDirectionReporting = new FieldingReportingFraction.FieldingDirectionReporting(_filter, _progressReporter, client, timeZonesProvider);
            _fieldingExtraEffortReporting = new FieldingReportingFraction.FieldingExtraEffortReporting(_filter, _progressReporter, client, timeZonesProvider);
        }

        public async Task<IReportData?> GetReport()
        {
            // A null filter passed to the constructor is rejected here, before any data is
            // fetched.
            if (_filter == null)
            {
                throw new ArgumentNullException(nameof(_filter));
            }

            if (_fieldingOverallReporting == null)
            {
                throw new ArgumentNullException(nameof(_fieldingOverallReporting));
            }

            if (_fieldingFieldingTypeReporting == null)
            {
                throw new ArgumentNullException(nameof(_fieldingFieldingTypeReporting));
            }

            if (_fieldingDirectionReporting == null)
            {
                throw new ArgumentNullException(nameof(_fieldingDirectionReporting));
            }

            if (_fieldingExtraEffortReporting == null)
            {
                throw new ArgumentNullException(nameof(_fieldingExtraEffortReporting));
            }
            var fieldingexpression = DataReportBuilder.GetFieldersExpression(_filter);
            // One progress message is sent before fetching and another before building the model.
            _progressReporter?.Report(BusyIndicator.LoadingReportData);
            // Each await finishes before the next request starts, so the four fetches run in
            // sequence and an exception in one stops the later ones.
            List<ApiFieldingReportResult> fieldingOverallModel = await _fieldingOverallReporting.GetReportData();
            List<ApiFieldingReportResult> fieldingFieldingTypeModel = await _fieldingFieldingTypeReporting.GetReportData();
            List<ApiFieldingReportResult> fieldingDirectionModel = await _fieldingDirectionReporting.GetReportData();
            List<ApiFieldingReportResult> fieldingExtraEffortModel = await _fieldingExtraEffortReporting.GetReportData();

            _progressReporter?.Report(BusyIndicator.BuildingReportModel);
            // The combined report is a new object; the section reports serve only as sources of
            // rows.
            FieldingReport fieldingReport = new FieldingReport(_filter);
            FieldingReport localfieldingOverallModel = _fieldingOverallReporting.FillReportModel(fieldingOverallModel);
            FieldingReport localfieldingFieldingTypeModel = _fieldingFieldingTypeReporting.FillReportModel(fieldingFieldingTypeModel);
            FieldingReport localfieldingDirectionModel = _fieldingDirectionReporting.FillReportModel(fieldingDirectionModel);
            FieldingReport localfieldingExtraEffortModel = _fieldingExtraEffortReporting.FillReportModel(fieldingExtraEffortModel);

            // Rows are appended in the section order overall, type, direction, extra effort, the
            // same order FakeFieldingReporting uses.
            fieldingReport.Results.AddRange(localfieldingOverallModel.Results);
            fieldingReport.Results.AddRange(localfieldingFieldingTypeModel.Results);
            fieldingReport.Results.AddRange(localfieldingDirectionModel.Results);
            fieldingReport.Results.AddRange(localfieldingExtraEffortModel.Results);

            return fieldingReport;
        }

        /// <summary>
        /// Chooses which section reporter fetches video for a row. The column argument is passed on
        /// as given.
        /// </summary>
        public async Task<IEnumerable<VideoAsset>?> GetPitchAssets(object result, object column)
        {
            if (result == null)
            {
                throw new ArgumentNullException(nameof(result));
            }

            // result must be a FieldingReportResult, or the cast throws InvalidCastException.
            FieldingReportResult fieldingResult = (FieldingReportResult)result;
            FieldingRow fieldingRow = fieldingResult.FieldingRow;
            switch (fieldingRow)
            {
                case FieldingRow.OVERALL:
                    return await _fieldingOverallReporting.GetPitchAssets(result, column);

                case FieldingRow.FIELDINGTYPE:
                    // PitchReportId must be a FieldingReportId. Otherwise the as-cast yields null
                    // and reading Idd throws. A type row with Idd 3 is served by the overall
                    // reporter.
                    if ((fieldingResult.PitchReportId as FieldingReportId)!.Idd == localFieldingTypeIdd)
                    {
                        return await _fieldingOverallReporting.GetPitchAssets(result, column);
                    }
                    return await _fieldingFieldingTypeReporting.GetPitchAssets(result, column);

                case FieldingRow.FIELDINGDIRECTION:
                    // Direction rows use the literal Idd 2 for the same redirect to the overall
                    // reporter.
                    if ((fieldingResult.PitchReportId as FieldingReportId)!.Idd == 2)
                    {
                        return await _fieldingOverallReporting.GetPitchAssets(result, column);
                    }
                    else
                    {
                        return await _fieldingDirectionReporting.GetPitchAssets(result, column);
                    }

                case FieldingRow.FIELDINGEXTRAEFFORT:
                    // Extra-effort rows with Idd 4 go to the overall reporter; all others go to
                    // the extra-effort reporter.
                    if ((fieldingResult.PitchReportId as FieldingReportId)!.Idd == localFieldingExtraEffortIdd)
                    {
                        return await _fieldingOverallReporting.GetPitchAssets(result, column);
                    }
                    return await _fieldingExtraEffortReporting.GetPitchAssets(result, column);
                // Any other FieldingRow value gets an empty sequence rather than an error.
                default:
                    return await Task.FromResult(Enumerable.Empty<VideoAsset>());
            }
        }
    }
}
