/*
 * Builds a ball-and-strike count report of pitches. Eight query expressions go to the server in
 * one request, and each returned row carries the index of the expression that produced it, which
 * is turned into a count-grid line with percentages. The expressions split pitches into a filter
 * total and a per-opponent total, each with pitch-type breakdowns. In those breakdowns Fastball,
 * FastballTwoSeam and Splitter are merged into one row, Unknown and None into another, and every
 * other kind is grouped per kind. GetReportData feeds FillReportModel, and GetPitches or
 * GetPitchAssets rebuild the matching expression for one clicked row and column.
 */
using ReactiveUI;

using Pelberia.Baseball.App;
using Pelberia.Baseball.Data;
using Pelberia.Baseball.Data.Mapper;
using Pelberia.Baseball.DataBuilders;
using Pelberia.Baseball.DataContracts;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;
using Pelberia.Client;
using Pelberia.Common;
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated;
using LanvaLix.Baseball.Consolidated.Reports;
using LanvaLix.Baseball.Consolidated.Source;
using PitchType = Pelberia.Baseball.Model.Games.PitchType;
using PitchKind = LanvaLix.Baseball.Consolidated.Source.PitchKind;
using BatballEventEntity = Pelberia.Baseball.DataContracts.BatballEventEntity;

namespace Pelberia.Baseball.Core.Services.DataProvider.Reporting.PitchCount
{
    /// <summary>
    /// Report for pitch counts by ball-strike situation, also building the server expressions used
    /// to request its rows.
    /// </summary>
    public class PitchCountReport : DataReport<CountReport, PitchCountReportResult>, IReportMultiExpressionBuilder
    {
        private readonly IConfigurationProvider _configurationProvider;

        /// <summary>
        /// These values are what a result row carries in Id.Idd, and each equals the position of
        /// its expression in the list from BuildExpression. The order of that list must stay in
        /// step with them; for example, a row with Idd 3 came from the fastball-total expression.
        /// </summary>
        public const int PitchCountTotalRowIndex = 0;
        private const int PitchCountTotalRowByOpponentIndex = 1;
        private const int PitchCountTotalSubRowPitchType = 2;
        private const int PitchCountTotalSubRowPitchTypeFastball = 3;
        private const int PitchCountTotalSubRowPitchTypeUnknown = 4;
        private const int PitchCountOpponentSubRowPitchType = 5;
        private const int PitchCountOpponentSubRowPitchTypeFastball = 6;
        private const int PitchCountOpponentSubRowPitchTypeUnknown = 7;

        /// <summary>
        /// Shared mapper instance that turns a server pitch kind into the source PitchKind before
        /// it is converted to the model pitch type.
        /// </summary>
        private readonly DataMapper _dataMapper;

        private readonly IApplicationStateProvider _appState;

        /// <summary>
        /// Configuration and application state must be non-null. Configuration supplies IsBaseball
        /// whenever an opponent player is resolved for a row.
        /// </summary>
        public PitchCountReport(DataFilter filter, IProgress<string> progressReporter,
            ISynergyClient client, ITimeZonesProvider timeZonesProvider, IConfigurationProvider configurationProvider, IApplicationStateProvider appState)
            : base(filter, progressReporter, client, timeZonesProvider)
        {
            if (configurationProvider == null)
            {
                throw new ArgumentNullException(nameof(configurationProvider));
            }

            _configurationProvider = configurationProvider;
            _dataMapper = DataMapper.Instance;
            _appState = appState ?? throw new ArgumentNullException(nameof(appState));
        }

        /// <summary>
        /// Returns one inner list of eight expressions, one per row-kind constant. Each starts from
        /// the current filter expression and adds pitch-kind conditions or grouping clauses.
        /// </summary>
        public List<List<string>> BuildExpression()
        {
            var pitchCount = Filter.GetStringExpression();
            var mainPlayerPitchCount = pitchCount;
            // Every kind except the fastball group, Unknown and None. This lets these rows be
            // grouped per kind without overlapping the two merged rows.
            var outPitches = $"and {Model.DataFilters.Expressions.ExpressionKeywords.PitchKind} nin [{(int)Model.Games.PitchType.Fastball},{(int)Model.Games.PitchType.FastballTwoSeam},{(int)Model.Games.PitchType.Splitter},{(int)Model.Games.PitchType.Unknown},{(int)Model.Games.PitchType.None}]";
            var fastBalls = $"and {Model.DataFilters.Expressions.ExpressionKeywords.PitchKind} in [{(int)Model.Games.PitchType.Fastball},{(int)Model.Games.PitchType.FastballTwoSeam},{(int)Model.Games.PitchType.Splitter}]";
            var unknowns = $"and {Model.DataFilters.Expressions.ExpressionKeywords.PitchKind} in [{(int)Model.Games.PitchType.Unknown},{(int)Model.Games.PitchType.None}]";

            var pitchCountOpponent = pitchCount + " group ";

            // The total row is grouped by the main player keyword only when a player is chosen;
            // otherwise index 0 is the bare filter expression.
            if (Filter.MainPlayerFilter.PlayerId.IsEmpty == false)
            {
                mainPlayerPitchCount += " group " + Filter.MainPlayerFilter.FilterKeyword;
            }

            // Opponent grouping is appended whether or not a main player is set.
            pitchCountOpponent += Filter.MainPlayerFilter.OpponentKeyWord;

            var pitchCountSubRowPitchType = $"{Filter.GetStringExpression()} {outPitches} group {Model.DataFilters.Expressions.ExpressionKeywords.PitchKind}";

            var pitchCountSubRowPitchTypeFastBall = Filter.GetStringExpression() + " " + fastBalls;
            var pitchCountSubRowPitchTypeUnknown = Filter.GetStringExpression() + " " + unknowns;

            // Grouping by opponent and then by pitch kind yields one row for each opponent and
            // kind pair.
            var pitchCountOpponentSubRowPitchType = $"{Filter.GetStringExpression()} {outPitches} group {Filter.MainPlayerFilter.OpponentKeyWord}, {Model.DataFilters.Expressions.ExpressionKeywords.PitchKind}";
            var pitchCountOpponentSubRowPitchTypeFastball = $"{Filter.GetStringExpression()} {fastBalls} group {Filter.MainPlayerFilter.OpponentKeyWord}";
            var pitchCountOpponentSubRowPitchTypeUnknown = $"{Filter.GetStringExpression()} {unknowns} group {Filter.MainPlayerFilter.OpponentKeyWord}";

            return new List<List<string>>()
            {
                new()
                {
                    mainPlayerPitchCount,
                    pitchCountOpponent,
                    pitchCountSubRowPitchType,
                    pitchCountSubRowPitchTypeFastBall,
                    pitchCountSubRowPitchTypeUnknown,
                    pitchCountOpponentSubRowPitchType,
                    pitchCountOpponentSubRowPitchTypeFastball,
                    pitchCountOpponentSubRowPitchTypeUnknown,
                }
            };
        }

        /// <summary>
        /// When pitch events are not selected in the filter, an empty list is returned without a
        /// server call, and FillReportModel then yields a report with no rows.
        /// </summary>
        public override async Task<List<PitchCountReportResult>> GetReportData()
        {
            if (Filter.EventTypesFilter.IsEventTypeSelected(AtBatEventType.Pitch) == false)
            {
                return await Task.FromResult(new List<PitchCountReportResult>());
            }

            // Only the first inner list is used: all eight expressions go in a single call, and
            // the server labels each row with its expression index.
            var expr = BuildExpression().First();

            // Fielder players use the fielder-specific endpoint; every other player type uses the
            // general one.
            return Filter.MainPlayerFilter.PlayerType.Equals(PlayerFilterType.Fielder)
                ? await Client.Baseball.PitchCountReport.GenerateFielderCountReport(expr, Filter.DataSourceType.ToSynergyClient())
                : await Client.Baseball.PitchCountReport.GenerateReport(expr, Filter.DataSourceType.ToSynergyClient());
        }

        /// <summary>
        /// Turns each server row into a line chosen by its Idd, then fills its counts and rescales
        /// percentages across rows. The players dictionary is passed to every opponent lookup so
        /// that one opponent's rows can share an entry.
        /// </summary>
        public override CountReport FillReportModel(List<PitchCountReportResult> reports)
        {
            var report = new CountReport(Filter);
            var players = new Dictionary<string, Player>();
            foreach (var r in reports)
            {
                CountReportResult line;

                switch (r.Id.Idd)
                {
                    case PitchCountTotalRowIndex:
                        {
                            line = new CountReportResult(r.Id);
                            break;
                        }
                    case PitchCountTotalRowByOpponentIndex:
                        {
                            line = new(DataReportBuilder.GetOrAddDataPanelReportPlayer(players, r.Player, _configurationProvider.IsBaseball), r.Id);
                            break;
                        }
                    case PitchCountTotalSubRowPitchType:
                        {
                            // The server kind is mapped to the source PitchKind and then converted
                            // to the model pitch type that labels the row.
                            var prf = _dataMapper.Map<PitchKind>(r.Kind);
                            line = new(GameEventsBuilder<Game, BatballEventEntity>.ConvertPitchType(prf, false), r.Id);
                            break;
                        }
                    case PitchCountTotalSubRowPitchTypeFastball:
                        {
                            // Labelled Fastball, though its expression also counts FastballTwoSeam
                            // and Splitter pitches.
                            line = new(PitchType.Fastball, r.Id);
                            break;
                        }
                    case PitchCountTotalSubRowPitchTypeUnknown:
                        {
                            // Labelled Unknown, though its expression also counts pitches of kind
                            // None.
                            line = new CountReportResult(PitchType.Unknown, r.Id);
                            break;
                        }
                    case PitchCountOpponentSubRowPitchType:
                        {
                            var prf = _dataMapper.Map<PitchKind>(r.Kind);
                            line = new(DataReportBuilder.GetOrAddDataPanelReportPlayer(players, r.Player, _configurationProvider.IsBaseball), GameEventsBuilder<Game, BatballEventEntity>.ConvertPitchType(prf, false), r.Id);
                            break;
                        }
                    case PitchCountOpponentSubRowPitchTypeFastball:
                        {
                            line = new (DataReportBuilder.GetOrAddDataPanelReportPlayer(players, r.Player, _configurationProvider.IsBaseball), PitchType.Fastball, r.Id);
                            break;
                        }
                    case PitchCountOpponentSubRowPitchTypeUnknown:
                        {
                            line = new(
                                DataReportBuilder.GetOrAddDataPanelReportPlayer(players, r.Player, _configurationProvider.IsBaseball), PitchType.Unknown, r.Id);
                            break;
                        }
                    // Any Idd outside 0 to 7 aborts the whole report.
                    default:
                        throw new InvalidOperationException("Expression index invalid.");
                }

                // Percentages are first set against the row's own total; the call after the loop
                // may then overwrite them against a parent row.
                FillInRowPitchSummary(line, r);
                report.Results.Add(line);
            }

            FillInRowCountReportPercentage(report.Results);

            return report;
        }

        /// <summary>
        /// Pitch and asset lookups both go through GetDataPitches, so for one cell they start from
        /// the same pitch entities.
        /// </summary>
        public async Task<IEnumerable<IReadOnlyPitch>> GetPitches(object result, object column)
        {
            var d = await GetDataPitches(result, column);
            return await d.ToPitches();
        }

        public override async Task<IEnumerable<VideoAsset>> GetPitchAssets(object result, object column)
        {
            var d = await GetDataPitches(result, column);
            return await d.ToAssets(default);
        }

        /// <summary>
        /// Copies the server counts into a grid indexed as [balls, strikes]; for example,
        /// r.ThreeOne lands in Counts[3, 1]. Four ball values by three strike values cover all
        /// twelve counts.
        /// </summary>
        private void FillInRowPitchSummary(CountReportResult line, PitchCountReportResult r)
        {
            line.Total.Count = r.Total;

            line.Counts[0, 0].Count = r.ZeroZero;
            line.Counts[0, 1].Count = r.ZeroOne;
            line.Counts[0, 2].Count = r.ZeroTwo;

            line.Counts[1, 0].Count = r.OneZero;
            line.Counts[1, 1].Count = r.OneOne;
            line.Counts[1, 2].Count = r.OneTwo;

            line.Counts[2, 0].Count = r.TwoZero;
            line.Counts[2, 1].Count = r.TwoOne;
            line.Counts[2, 2].Count = r.TwoTwo;

            line.Counts[3, 0].Count = r.ThreeZero;
            line.Counts[3, 1].Count = r.ThreeOne;
            line.Counts[3, 2].Count = r.ThreeTwo;

            // When IsPlayerAhead holds for the main player keyword, pitcher-ahead takes r.Behind
            // and hitter-ahead takes r.Ahead; otherwise the mapping is direct.
            if (PlayerFilter.IsPlayerAhead(Filter.MainPlayerFilter.FilterKeyword))
            {
                line.LeadOptions.PitcherAhead.Count = r.Behind;
                line.LeadOptions.HitterAhead.Count = r.Ahead;
            }
            else
            {
                line.LeadOptions.PitcherAhead.Count = r.Ahead;
                line.LeadOptions.HitterAhead.Count = r.Behind;
            }

            line.LeadOptions.Even.Count = r.Even;

            line.Strikes.Strikes2.Count = r.TwoStrikes;

            // With a zero total the loop is skipped, so a zero divisor never reaches PCT and the
            // percentages are left untouched.
            if (r.Total > 0)
            {
                foreach (var value in line.AllValues)
                {
                    value.Percentage = PCT(value.Count, r.Total);
                }
            }
        }

        /// <summary>
        /// Rescales each row's percentages against a reference row. The reference is chosen while
        /// walking the rows in list order, so the result depends on that order.
        /// </summary>
        private void FillInRowCountReportPercentage(ReactiveList<CountReportResult> rows)
        {
            // SingleOrDefault throws if more than one row is of type Total. With no total row, or
            // a total of zero, the method returns and each row keeps the percentages from
            // FillInRowPitchSummary.
            var pitchCountTotalRow = rows.SingleOrDefault(sd => sd.ResultType == PlayerPitchTypeReportResult.Total);
            if (pitchCountTotalRow == null)
            {
                return;
            }

            CountReportResult pitchCountTotalRowPitchType = null;
            CountReportResult pitchCountOpponentRowPitchType = null;

            if (pitchCountTotalRow.Total.Count <= 0)
            {
                return;
            }

            // The reference row carries over between iterations. A row that matches none of the
            // four checks below is measured against whatever reference the previous row left.
            foreach (var row in rows)
            {
                // A total row becomes its own reference and is remembered as the parent of the
                // pitch-type rows that follow it.
                if (row.ResultType == PlayerPitchTypeReportResult.Total &&
                    row.Player == null &&
                    row.PitchType == PitchType.None)
                {
                    pitchCountOpponentRowPitchType = row;
                    pitchCountTotalRowPitchType = pitchCountTotalRow;
                }

                // A pitch-type row without a player is measured against the total row. If no total
                // row came earlier in the list, the reference is null and all of that row's
                // percentages become 0.
                if (row.ResultType == PlayerPitchTypeReportResult.PitchType &&
                    row.Player == null &&
                    row.PitchType != PitchType.None)
                {
                    pitchCountOpponentRowPitchType = pitchCountTotalRowPitchType;
                }

                // An opponent total row is its own reference, and opponent pitch-type rows look
                // theirs up separately.
                if (row.ResultType == PlayerPitchTypeReportResult.Player &&
                    row.Player != null &&
                    row.PitchType == PitchType.None)
                {
                    pitchCountOpponentRowPitchType = row;
                }

                if (row.ResultType == PlayerPitchTypeReportResult.PlayerPitchType &&
                    row.Player != null &&
                    row.PitchType != PitchType.None)
                {
                    // Finds the opponent total row for this row's player. When exactly one matches
                    // it is used; otherwise the one whose Id.Id and Id.Iid match is taken.
                    var pitchCountOpponents = rows.Where(sd => sd.ResultType == PlayerPitchTypeReportResult.Player &&
                                                               sd.Player != null &&
                                                               sd.PitchType == PitchType.None &&
                                                               sd.Player.Equals(row.Player)).ToArray();

                    pitchCountOpponentRowPitchType = pitchCountOpponents.Count() == 1 ? pitchCountOpponents.First() : pitchCountOpponents.FirstOrDefault(r => r.Player.Id.Id == row.Player.Id.Id && r.Player.Id.Iid == row.Player.Id.Iid);

                    // With no matching opponent row, this row is skipped and keeps the percentages
                    // it got against its own total.
                    if (pitchCountOpponentRowPitchType == null)
                    {
                        continue;
                    }
                }

                // Values are paired by position, so AllValues must list its cells in the same
                // order for every row. For example, 12 pitches at 0-0 in an opponent's fastball
                // row against 40 at 0-0 in that opponent's total row gives PCT(12, 40); a zero
                // reference cell gives 0.
                var i = 0;
                foreach (var value in row.AllValues)
                {
                    if (pitchCountOpponentRowPitchType != null && pitchCountOpponentRowPitchType.AllValues.ElementAt(i).Count != 0)
                    {
                        value.Percentage = PCT(value.Count, pitchCountOpponentRowPitchType.AllValues.ElementAt(i).Count);
                    }
                    else
                    {
                        value.Percentage = 0;
                    }

                    i++;
                }
            }
        }

        /// <summary>
        /// Rebuilds the expression that produced the clicked row, copies its id into a new
        /// PitchCountReportId, and fetches every pitch entity for the clicked column.
        /// </summary>
        private async Task<IEnumerable<BaseballEventEntity>> GetDataPitches(object result, object column)
        {
            if (Filter == null)
            {
                throw new ArgumentNullException(nameof(Filter));
            }

            // These casts throw if the caller passes any other row or column type.
            var countReport = (CountReportResult)result;
            var cs = (CountReportColumn)column;

            var pitchKindExpression = $"and {Model.DataFilters.Expressions.ExpressionKeywords.PitchKind} nin [{(int)Model.Games.PitchType.Fastball},{(int)Model.Games.PitchType.FastballTwoSeam},{(int)Model.Games.PitchType.Splitter},{(int)Model.Games.PitchType.Unknown},{(int)Model.Games.PitchType.None}]";
            var fastBalls = $"and {Model.DataFilters.Expressions.ExpressionKeywords.PitchKind} in [{(int)Model.Games.PitchType.Fastball},{(int)Model.Games.PitchType.FastballTwoSeam},{(int)Model.Games.PitchType.Splitter}]";
            var unknowns = $"and {Model.DataFilters.Expressions.ExpressionKeywords.PitchKind} in [{(int)Model.Games.PitchType.Unknown},{(int)Model.Games.PitchType.None}]";

            var expression = Filter.GetStringExpression();
            switch (countReport.ResultType)
            {
                // Total rows use the bare filter expression, without a main-player grouping.
                case PlayerPitchTypeReportResult.Total:
                    break;
                case PlayerPitchTypeReportResult.PitchType:
                    {
                        switch (countReport.PitchType)
                        {
                            case PitchType.Fastball:
                                expression = Filter.GetStringExpression() + " " + fastBalls;
                                break;
                            case PitchType.Unknown:
                                expression = Filter.GetStringExpression() + " " + unknowns;
                                break;
                            // Any pitch type other than Fastball or Unknown uses the per-kind
                            // expression; the row's own kind is picked out through the copied id.
                            default:
                                expression = $"{Filter.GetStringExpression()} {pitchKindExpression} group {Model.DataFilters.Expressions.ExpressionKeywords.PitchKind}";
                                break;
                        }

                        break;
                    }

                case PlayerPitchTypeReportResult.Player:
                    {
                        expression = expression + " group " + Filter.MainPlayerFilter.OpponentKeyWord;

                        break;
                    }

                // Mirrors the opponent pitch-type expressions from BuildExpression, with each
                // opponent's rows selected through the copied id.
                case PlayerPitchTypeReportResult.PlayerPitchType:
                    {
                        switch (countReport.PitchType)
                        {
                            case PitchType.Fastball:
                                expression = Filter.GetStringExpression() + " " + fastBalls + " group " + Filter.MainPlayerFilter.OpponentKeyWord;

                                break;
                            case PitchType.Unknown:
                                expression = Filter.GetStringExpression() + " " + unknowns + "  group " + Filter.MainPlayerFilter.OpponentKeyWord;
                                break;
                            default:
                                expression = $"{Filter.GetStringExpression()} {pitchKindExpression} group {Filter.MainPlayerFilter.OpponentKeyWord}, {Model.DataFilters.Expressions.ExpressionKeywords.PitchKind}";
                                break;
                        }

                        break;
                    }

                default:
                    throw new NotSupportedException<PlayerPitchTypeReportResult>(countReport.ResultType);
            }

            // The row's id must be a PitchCountReportId. Every field is copied into a fresh
            // instance that the playlist descriptor carries.
            var rowId = (PitchCountReportId)countReport.PitchReportId;
            var pitchReportId = new PitchCountReportId
            {
                Idd = rowId.Idd,
                Kind = rowId.Kind,
                Leagueid = rowId.Leagueid,
                Playerid = rowId.Playerid,
                Seasonid = rowId.Seasonid,
                Type = rowId.Type,
                Competitionid = rowId.Competitionid,
                Gameid = rowId.Gameid,
                Teamid = rowId.Teamid,
            };

            // The column becomes a statistic interpreted relative to the main player keyword, so
            // the same column can select different pitches for different keywords.
            var descriptor = new PitchReportPlaylistDescriptor(pitchReportId, cs.ToPitchReportStatistic(Filter.MainPlayerFilter.FilterKeyword), expression);

            // GetAll calls the playlist generator with each page's Skip and Take and returns the
            // collected entities.
            var r = await Client
                .GetAll(l => Client.Baseball.PitchCountPlaylist.GeneratePlaylist(descriptor, Filter.DataSourceType.ToSynergyClient(), l.Skip, l.Take));

            return r;
        }
    }
}
