/*
 * Serves two kinds of reports. Multi-game zone spray chart reports live only in an in-memory
 * dictionary keyed by report. Saved Report objects go through the data provider's Reports store.
 * Saving and updating stamp the current format version, serialize with one shared serializer and
 * then create or update storage records. Loading turns each storage record back into a Report and
 * takes its Id and permissions from the record. Data panel reports are built on demand by a
 * factory that the constructor creates from the client, time zones, configuration and app state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.UIModel;
using Pelberia.Baseball.Data.Provider;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Client;
using Pelberia.Common;
using IConfigurationProvider = Pelberia.Baseball.Core.Services.IConfigurationProvider;

namespace Pelberia.Baseball.Data.Service
{
    internal class PelberiaReportsDataService : IReportsDataService
    {
        private readonly IBaseballDataProvider _dataProvider;
        private readonly DataReportFactory _reportFactory;
        /// <summary>
        /// The same instance serializes in SaveReport and UpdateReports and deserializes in
        /// DeserializeReport, so written and read reports use one binder.
        /// </summary>
        private readonly SynergyDataService.DataProviderSerializer _serializer = new SynergyDataService.DataProviderSerializer(new DataFilterSerializationBinder());

        /// <summary>
        /// Multi-game reports with their charts, held in memory
        /// </summary>
        private readonly Dictionary<ZoneSprayChartReport, List<ZoneSprayChart>> _reports = new Dictionary<ZoneSprayChartReport, List<ZoneSprayChart>>();

        public PelberiaReportsDataService(IBaseballDataProvider dataProvider, IPelberiaClient client, IConfigurationProvider configurationProvider,
            ITimeZonesProvider timeZonesProvider, Pelberia.Baseball.App.IApplicationStateProvider appState)
        {
            // Only the data provider is null-checked here; the other arguments go straight into
            // the report factory.
            _dataProvider = dataProvider ?? throw new ArgumentNullException(nameof(dataProvider));

            _reportFactory = new DataReportFactory(client, timeZonesProvider, configurationProvider, appState);
        }

        /// <inheritdoc />
        public Task<IEnumerable<ZoneSprayChartReport>> GetMultiGameReports(CancellationToken cancellationToken)
        {
            // Returns a copy of the dictionary keys taken now, so a report added later will not
            // appear in the result.
            lock (_reports)
                return Task.FromResult(_reports.Keys.ToList().AsEnumerable());
        }

        /// <inheritdoc />
        public Task AddMultiGameReport(ZoneSprayChartReport report)
        {
            // Dictionary.Add throws if the report is already a key or is null, and that exception
            // surfaces through the returned task rather than at the call.
            return Task.Run(() => { lock (_reports) _reports.Add(report, new List<ZoneSprayChart>()); });
        }

        /// <inheritdoc />
        public Task LoadReportCharts(ZoneSprayChartReport report, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The delegate is empty, so the task just completes, or ends cancelled if the token is
            // cancelled before it starts; the report's chart list is left as it was.
            return Task.Run(() =>
            {
            }, cancellationToken);
        }

        /// <inheritdoc />
        [Obsolete("Replace with single save method.", true)]
        public Task AddZoneSprayChart(ZoneSprayChart chart)
        {
            if (chart == null)
                throw new ArgumentNullException(nameof(chart));

            return Task.Run(() =>
            {
                // The first chart for a report not yet in the dictionary creates its list, so
                // charts can arrive without a prior AddMultiGameReport.
                if (!_reports.TryGetValue(chart.Report, out var charts))
                {
                    charts = new List<ZoneSprayChart>();
                    _reports.Add(chart.Report, charts);
                }

                charts.Add(chart);
            });
        }

        /// <inheritdoc />
        public Task SaveZoneSprayChartsVisibilityInStackedView(IEnumerable<ZoneSprayChart> charts)
        {
            // Returns an already completed task and stores nothing.
            return Task.Delay(0);
        }

        /// <inheritdoc />
        public Task UpdateZoneSprayChart(ZoneSprayChart chart)
        {
            // there is no specific DB logic to update chart currently
            return Task.Delay(0);
        }

        /// <inheritdoc />
        [Obsolete("Replace with single save method.", true)]
        public Task RemoveZoneSprayChart(ZoneSprayChart chart)
        {
            if (chart == null)
                throw new ArgumentNullException(nameof(chart));

            // The indexer throws KeyNotFoundException when the chart's report was never added;
            // Remove returns false when the chart is not in that report's list.
            return Task.Run(() => { return _reports[chart.Report].Remove(chart); });
        }

        /// <inheritdoc />
        public async Task<IReportData> GetDataPanelReport(DataFilter filter, DataPanelReports reportType, IProgress<string> progressReporter = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (filter == null)
                throw new ArgumentNullException(nameof(filter));

            // An empty main player filter or an invalid filter gives a null result instead of an
            // exception, so callers must check for null.
            if (filter.MainPlayerFilter.IsEmpty || !filter.IsValid)
                return null;

            // Building the report and fetching its data are two awaited steps: the factory picks
            // the report type, then GetReport produces the data.
            var report = await _reportFactory.CreateReport(reportType, filter, progressReporter);
            return await report.GetReport();
        }

        /// <inheritdoc />
        public Task DeleteReport(string reportId, CancellationToken cancellationToken = default)
        {
            // Only null or empty ids are rejected here; a whitespace id still goes to the
            // provider.
            if (string.IsNullOrEmpty(reportId))
                throw new ArgumentNullException(nameof(reportId));

            return _dataProvider.Reports.Delete(reportId, cancellationToken);
        }

        /// <inheritdoc />
        public Task DeleteReports(IEnumerable<string> reportIds, CancellationToken cancellationToken = default)
        {
            if (reportIds == null)
                throw new ArgumentNullException(nameof(reportIds));

            // Materializes the ids once, so the checks and the provider call see the same items.
            // For example, ["a", " "] fails because the second id is whitespace.
            var ar = reportIds as string[] ?? reportIds.ToArray();
            if (!ar.Any() || ar.Any(string.IsNullOrWhiteSpace))
                throw new ArgumentException($"{nameof(reportIds)} should not be empty or contain empty values");

            return _dataProvider.Reports.Delete(ar, cancellationToken);
        }

        /// <inheritdoc />
        public async Task UpdateReports(IEnumerable<Report> reports, CancellationToken cancellationToken = default)
        {
            if (reports == null)
                throw new ArgumentNullException(nameof(reports));

            var ar = reports as Report[] ?? reports.ToArray();
            // Every element is checked before any is changed, so one bad report leaves all of them
            // unstamped and unsaved.
            if (!ar.Any() || ar.Any(r => r == null || string.IsNullOrWhiteSpace(r.Id)))
                throw new ArgumentException($"{nameof(reports)} should not be empty or contain empty elements or contain elements with empty id");

            ar.DoNow(r => r.FormatVersion = Report.CurrentFormatVersion);
            // Conversion to storage records happens after stamping, so the stored data carries the
            // current format version.
            await _dataProvider.Reports.Update(ar.Select(r => r.ToAppStorage(_serializer)), cancellationToken);
        }

        /// <inheritdoc />
        public async Task<string> SaveReport(Report report, CancellationToken cancellationToken = default)
        {
            if (report == null)
                throw new ArgumentNullException(nameof(report));

            // The version is set before ToAppStorage so that the serialized data includes it.
            report.FormatVersion = Report.CurrentFormatVersion;
            var file = report.ToAppStorage(_serializer);
            // An empty or whitespace Id means a new report. After Create, the record's Id is
            // copied back onto the report, so the caller's object and the returned value hold the
            // stored id.
            if (string.IsNullOrWhiteSpace(report.Id)) // create
            {
                await _dataProvider.Reports.Create(file, cancellationToken);
                report.Id = file.Id;
            }
            else
            {
                await _dataProvider.Reports.Update(file, cancellationToken);
            }

            return report.Id;
        }

        /// <inheritdoc />
        public async Task<IEnumerable<Report>> LoadUserReports(string userId, CancellationToken cancellationToken = default)
        {
            // Loads the records for this app and user from the reports directory. A record that
            // fails to deserialize becomes an empty Report with its Id instead of failing the
            // whole list.
            var files = await _dataProvider.Reports.LoadUserReports(App.AppId, userId, Directories.Reports, cancellationToken);

            var reports = new List<Report>();

            foreach (var file in files)
            {
                reports.Add(DeserializeReport(file));
            }

            return reports;
        }

        /// <inheritdoc />
        public async Task<Report> LoadReport(string reportId, CancellationToken cancellationToken = default)
        {
            LanvaLix.Config.AppStorage report;
            try
            {
                report = await _dataProvider.Reports.Load(reportId, cancellationToken);
            }
            catch (Exception e)
            {
                this.LogError("PelberiaData", e, "Loading saved report {ReportId} failed.", new object[] { reportId });
                // Provider failures are logged and rethrown as SynergyDataException, which
                // carries only the message.
                throw new SynergyDataException(e.Message);
            }

            // Only the provider call is wrapped; deserialization errors are handled inside
            // DeserializeReport.
            return DeserializeReport(report);
        }

        private Report DeserializeReport(LanvaLix.Config.AppStorage file)
        {
            Report rep = null;
            try
            {
                // On failure the raw data is logged and an empty Report is used, so callers still
                // get an entry with the record's Id and permissions.
                rep = _serializer.Deserialize<Report>(file.Data);
            }
            catch (Exception e)
            {
                rep = new Report();
                this.LogError("PelberiaData", e, "Cannot deserialize report {Report}.", new object[] { file.Data });
            }

            // The Id always comes from the storage record and overrides any Id in the serialized
            // data.
            rep.Id = file.Id;
            // Only each permission's UserId is copied; a missing permissions collection gives an
            // empty list rather than null.
            rep.Permissions = file?.Permissions?.Select(s => new Model.AppStoragePermission() { UserId = s.UserId })?.ToList() ?? new List<Model.AppStoragePermission>();
            return rep;
        }
    }
}
