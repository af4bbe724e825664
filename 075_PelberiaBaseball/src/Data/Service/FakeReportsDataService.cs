using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Persistance;
using LanvaLix.Config;
using ApplicationId = LanvaLix.Config.ApplicationId;
using System;
using Pelberia.Baseball.Core.UIModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Serialization;
using JetBrains.Annotations;

namespace Pelberia.Baseball.Data.Service
{
    /// <summary>
    /// Both dictionaries live only as long as the instance, so anything added or saved is lost with
    /// it.
    /// </summary>
    public class FakeReportsDataService : IReportsDataService
    {
        private readonly IGamesDataService _gamesDataService;

        /// <summary>
        /// A zero TimeSpan makes each Task.Delay(Delay) finish at once, so by default the awaits
        /// add no wait.
        /// </summary>
        private TimeSpan Delay { get; set; } = TimeSpan.FromSeconds(0);

        public FakeReportsDataService(IGamesDataService gamesDataService)
        {
            _gamesDataService = gamesDataService;
            // The factory is created here rather than injected, so every instance builds
            // data-panel reports the same way.
            _fakeReportFactory = new FakeReportFactory();
        }

        public async Task<IEnumerable<ZoneSprayChartReport>> GetMultiGameReports(
            CancellationToken cancellationToken)
        {
            await Task.Delay(Delay);
            // The keys include reports added through AddMultiGameReport and reports registered
            // indirectly by AddZoneSprayChart.
            return _reports.Keys;
        }

        public async Task LoadReportCharts(ZoneSprayChartReport report, CancellationToken cancellationToken = default)
        {
            await Task.Delay(Delay);
            // The indexer throws KeyNotFoundException for an unregistered report. Calling this
            // twice appends the same charts again, because AddRange does not clear report.Charts
            // first.
            report.Charts.AddRange(_reports[report]);
        }


        public async Task AddMultiGameReport(ZoneSprayChartReport report)
        {
            await Task.Delay(Delay);
            // Dictionary.Add throws ArgumentException if the report is already a key, so a report
            // can be registered only once.
            _reports.Add(report, new List<ZoneSprayChart>());
        }

        public async Task AddZoneSprayChart(ZoneSprayChart chart)
        {
            if (chart == null)
            {
                throw new ArgumentNullException(nameof(chart));
            }

            await Task.Delay(Delay);

            // If the chart's report is not yet a key, it is registered here with a new list, so it
            // then appears in GetMultiGameReports.
            if (!_reports.TryGetValue(chart.Report, out var charts))
            {
                charts = new List<ZoneSprayChart>();
                _reports.Add(chart.Report, charts);
            }

            charts.Add(chart);
        }

        public async Task RemoveZoneSprayChart(ZoneSprayChart chart)
        {
            if (chart == null)
            {
                throw new ArgumentNullException(nameof(chart));
            }

            await Task.Delay(Delay);
            // An unknown report throws KeyNotFoundException, while a chart that is missing from a
            // known report's list is ignored, since List.Remove just returns false.
            _reports[chart.Report].Remove(chart);
        }
        public async Task SaveZoneSprayChartsVisibilityInStackedView(IEnumerable<ZoneSprayChart> charts)
        {
            // Only waits; visibility is not recorded anywhere.
            await Task.Delay(Delay);
        }

        public async Task UpdateZoneSprayChart(ZoneSprayChart chart)
        {
            // Only waits; nothing is written back.
            await Task.Delay(Delay);
        }

        public async Task<IReportData> GetDataPanelReport(
            [NotNull] DataFilter filter,
            DataPanelReports reportType,
            IProgress<string> progressReporter = default,
            CancellationToken cancellationToken = default)
        {
            if (filter == null)
            {
                throw new ArgumentNullException(nameof(filter));
            }
            // Only this delay and the games call receive the cancellation token; the report
            // factory does not.
            await Task.Delay(Delay, cancellationToken);

            // A single filter is sent, and the result is flattened game → innings → halves →
            // at-bats → pitches into one array. Cast<Game> throws InvalidCastException if the
            // service returns any other element type.
            var gameEvents = (await _gamesDataService.GetMultiGameEvents(new[] { filter }, null, cancellationToken))
                .Values
                .SelectMany(g => g)
                .Cast<Game>()
                .SelectMany(g => g.Innings)
                .SelectMany(i => i.Halves)
                .SelectMany(h => h.AtBats)
                .SelectMany(ab => ab.Pitches).ToArray();

            // The selector tells the factory which player each pitch is grouped by, and it throws
            // for player types that are not handled.
            var opponentSelector = GetOpponentSelector(filter);

            var fakeReport = await _fakeReportFactory.CreateReport(reportType, filter, gameEvents, opponentSelector);
            return await fakeReport.GetReport();
        }
        public Task DeleteReport(string reportId, CancellationToken cancellationToken = default)
        {
            // Dictionary.Remove returns false for an unknown id and does not throw.
            _savedReports.Remove(reportId);
            return Task.CompletedTask;
        }

        public Task DeleteReports(IEnumerable<string> reportIds, CancellationToken cancellationToken = default)
        {
            _savedReports.Remove(reportIds);
            return Task.CompletedTask;
        }

        public Task UpdateReports(IEnumerable<Report> reports, CancellationToken cancellationToken = default)
        {
            if (reports == null)
            {
                throw new ArgumentNullException(nameof(reports));
            }

            // Materializing the sequence once avoids enumerating the caller's sequence again for
            // the checks and the loop.
            var reportsArr = reports as Report[] ?? reports.ToArray();

            // The whole batch is checked before any report is stored, so one bad element leaves
            // storage unchanged.
            if (!reportsArr.Any() || reportsArr.Any(r => r == null || string.IsNullOrWhiteSpace(r.Id)))
            {
                throw new ArgumentException("reports should not be empty or contain empty elements or contain elements with empty id");
            }

            reportsArr.DoNow(report =>
            {
                var storage = new AppStorage
                {
                    Appid = ApplicationId.BaseballClient,
                    Data = _serializer.Serialize(report),
                    Directoryname = Directories.Reports,
                    Updated = DateTime.UtcNow,
                    Userid = report.User.Id,
                    Id = report.Id
                };

                // The indexer replaces an existing entry or adds a new one, so updating an id that
                // was never saved inserts it.
                _savedReports[storage.Id] = storage;
            });
            return Task.CompletedTask;
        }

        public Task<string> SaveReport(Report report, CancellationToken cancellationToken = default)
        {
            if (report == null)
            {
                throw new ArgumentNullException(nameof(report));
            }

            // report.User.Id is read directly, so a report without a User throws
            // NullReferenceException.
            var storage = new AppStorage
            {
                Appid = ApplicationId.BaseballClient,
                Data = _serializer.Serialize(report),
                Directoryname = Directories.Reports,
                Updated = DateTime.UtcNow,
                Userid = report.User.Id
            };

            // A blank id gets a new GUID, and the id is written back into the caller's report.
            // That report is serialized again after the id is assigned, so the stored JSON has the id.
            if (string.IsNullOrWhiteSpace(report.Id))
            {
                report.Id = Guid.NewGuid().ToString();
                storage.Id = report.Id;
                storage.Data = _serializer.Serialize(report);
                _savedReports.Add(report.Id, storage);
            }
            else
            {
                storage.Id = report.Id;
                // An existing id replaces any stored record with that id, and the JSON from the
                // first serialization already contains the id.
                _savedReports[storage.Id] = storage;
            }

            return Task.FromResult(report.Id);
        }

        public async Task<IEnumerable<Report>> LoadUserReports(string userId, CancellationToken cancellationToken = default)
        {
            // The three-second wait ignores Delay, and cancelling during it throws
            // TaskCanceledException.
            await Task.Delay(3000, cancellationToken);
            var reports = new List<Report>();
            // userId is not used, so every saved report is returned, in the dictionary's
            // enumeration order.
            foreach (var keyValuePair in _savedReports)
            {
                var report = _serializer.Deserialize<Report>(keyValuePair.Value.Data);
                // Restores the dictionary key as the id.
                report.Id = keyValuePair.Key;
                reports.Add(report);
            }
            return reports;
        }

        public async Task<Report> LoadReport(string reportId, CancellationToken cancellationToken = default)
        {
            await Task.Delay(3000, cancellationToken);

            // Single throws when the id is unknown. The id comes from the stored JSON.
            return _savedReports
                .Where(savedReport => savedReport.Key == reportId)
                .Select(savedReport => _serializer.Deserialize<Report>(savedReport.Value.Data))
                .Single();
        }
        private readonly FakeReportFactory _fakeReportFactory;
        /// <summary>
        /// Maps report id to the stored record, and the serialized report is held in its Data
        /// field.
        /// </summary>
        private readonly Dictionary<string, AppStorage> _savedReports = new Dictionary<string, AppStorage>();
        /// <summary>
        /// Newtonsoft's DefaultSerializationBinder handles type names, so Save and Load use the
        /// same serializer for the round trip.
        /// </summary>
        private readonly SynergyDataService.DataProviderSerializer _serializer = new SynergyDataService.DataProviderSerializer(new DefaultSerializationBinder());
        /// <summary>
        /// Keys are ZoneSprayChartReport objects, so lookups depend on that type's equality.
        /// </summary>
        private readonly Dictionary<ZoneSprayChartReport, List<ZoneSprayChart>> _reports =
            new Dictionary<ZoneSprayChartReport, List<ZoneSprayChart>>();

        /// <summary>
        /// For a Batter filter, for example, each pitch maps to pitch.BatterShift.Player, and for a
        /// Pitcher filter to pitch.PitcherShift.Player. A null MainPlayerFilter throws
        /// NullReferenceException.
        /// </summary>
        public static Func<Pitch, Player> GetOpponentSelector(DataFilter filter)
        {
            switch (filter.MainPlayerFilter.PlayerType)
            {
                case PlayerFilterType.Batter:
                    return p => p.BatterShift.Player;
                case PlayerFilterType.Pitcher:
                    return p => p.PitcherShift.Player;
                default:
                    throw new NotImplementedException();
            }
        }
    }
}
