/*
 * Produces a plate appearance report for one filter from four query strings. The four queries are
 * the base filter, that filter grouped by opponent, and the out-of-zone versions of both.
 * GetReportData sends the four queries together, and only when Pitch events are selected. Each
 * returned row carries Id.Idd, its index in that query list. FillReportModel fills a model row
 * from each base result (index 0 or 1). It pairs each base result with its out-of-zone counterpart
 * at index + 2, so that Chase is measured against out-of-zone pitches. GetPitchAssets rebuilds the
 * same list and picks a query by a row's index to fetch its pitches.
 */
using Pelberia.Baseball.Data;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Client;

namespace Pelberia.Baseball.Core.Services.DataProvider.Reporting.PlateAppearance
{
    public class PlateAppearanceReporting : DataReport<Model.DataPanel.PlateAppearanceReport, LanvaLix.Baseball.Consolidated.Reports.PlateAppearanceReportResult>, IReportMultiExpressionBuilder
    {
        /// <summary>
        /// Built once per instance and reused by every BuildExpression call.
        /// </summary>
        private readonly string _outOfZoneExp = DataReportBuilder.GetOutOfZonesExpression();
        private readonly IConfigurationProvider _configurationProvider;
        public PlateAppearanceReporting(Model.DataFilters.DataFilter filter, IProgress<string> progressReporter, Client.ISynergyClient client, Common.ITimeZonesProvider timeZonesProvider, IConfigurationProvider configurationProvider)
            : base(filter, progressReporter, client, timeZonesProvider)
        {
            ArgumentNullException.ThrowIfNull(configurationProvider);
            _configurationProvider = configurationProvider;
        }

        /// <summary>
        /// Index 0 is the all-players query and index 1 is the opponent-grouped per-player query.
        /// Adding OutOfZonesIndex to either gives its out-of-zone twin.
        /// </summary>
        private const int AllPlayerIndex = 0;
        private const int OutOfZonesIndex = 2;
        public List<List<string>> BuildExpression()
        {
            var regEx = Filter.GetStringExpression();
            var advRegEx = Model.DataFilters.Expressions.DataFilterStringExpression.Group(regEx, Filter.MainPlayerFilter.OpponentKeyWord);
            var outOfZoneAdvRegEx = Model.DataFilters.Expressions.DataFilterStringExpression.Group(Model.DataFilters.Expressions.DataFilterStringExpression.And(regEx, _outOfZoneExp), Filter.MainPlayerFilter.OpponentKeyWord);

            // When the filter expression is blank, the third query is just the out-of-zone
            // expression, with no leading " and ".
            var and = string.IsNullOrWhiteSpace(regEx) ? string.Empty : " and ";
            return
            [
                new List<string>
                {
                    regEx, 
                    advRegEx,
                    regEx + and + _outOfZoneExp,
                    outOfZoneAdvRegEx ?? ""
                },
            ];
		}

        public override async Task<List<LanvaLix.Baseball.Consolidated.Reports.PlateAppearanceReportResult>> GetReportData()
        {
            // With Pitch events unselected, no request is made and the empty list leads
            // FillReportModel to produce a report with no rows.
            var reports = Filter.EventTypesFilter.IsEventTypeSelected(Model.Games.AtBatEventType.Pitch) ?
                await Client.Baseball.PlateAppearanceReport.GenerateReport(BuildExpression().First(), Filter.DataSourceType.ToSynergyClient(), [LanvaLix.Baseball.Consolidated.Source.EventType.Pitch])
                :
                await Task.FromResult(new List<LanvaLix.Baseball.Consolidated.Reports.PlateAppearanceReportResult>());
            return reports;
        }

        public override Model.DataPanel.PlateAppearanceReport FillReportModel(List<LanvaLix.Baseball.Consolidated.Reports.PlateAppearanceReportResult> reports)
        {
            var report = new Model.DataPanel.PlateAppearanceReport(Filter);
            var players = new Dictionary<string, Model.Games.Player>();

            // Results from base queries (index below 2) become report rows. The out-of-zone
            // results (index 2 or 3) are only looked up for their pitch totals.
            var resultsForBaseQueries = reports.Where(w => w.Id.Idd < OutOfZonesIndex);
            var tpResults = reports.Where(w => w.Id.Idd >= OutOfZonesIndex).ToList();
            foreach (var r in resultsForBaseQueries)
            {
                Model.DataPanel.PlateAppearanceReportResult result;
                int TP;
                // The all-players row has no player. Per-player rows share the players dictionary
                // through GetOrAddDataPanelReportPlayer.
                if (r.Id.Idd == AllPlayerIndex)
                {
                    result = new Model.DataPanel.PlateAppearanceReportResult(r.Id);
                    // SingleOrDefault throws if more than one index-2 result exists. If there is
                    // none, TP falls back to 0.
                    TP = tpResults.SingleOrDefault(w => w.Id.Idd == r.Id.Idd + OutOfZonesIndex)?.TP ?? 0;
                }
                else
                {
                    result = new Model.DataPanel.PlateAppearanceReportResult(players.GetOrAddDataPanelReportPlayer(r.Player, _configurationProvider.IsBaseball), r.Id);
                    // Per-player rows also need the same Playerid. For example, index 1 with
                    // player 7 looks for index 3 with player 7.
                    TP = tpResults.SingleOrDefault(w => w.Id.Idd == r.Id.Idd + OutOfZonesIndex && w.Id.Playerid == r.Id.Playerid)?.TP ?? 0;
                }
                result.TotalPitches.Count = r.TP;
                result.PlateAppearance.Count = r.PA;
                result.BattersFaced.Count = r.BF;
                result.BIP.Count = r.BIP;
                result.NonBIP.Count = r.NonBIP;
                result.BIPSafeTotal.Count = r.BIPSafe;
                result.BIPSafeHits.Count = r.H;
                result.BIPSafeFirstB.Count = r.Single;
                result.BIPSafeSecondB.Count = r.Double;
                result.BIPSafeThirdB.Count = r.Triple;
                result.BIPSafeHR.Count = r.HR;
                result.BIPSafeROE.Count = r.ROE;
                result.BIPSafeFCSafe.Count = r.FCSafe;
                result.BIPSafeOther.Count = r.BIPSafeOther;
                result.BIPOutTotal.Count = r.BIPOut;
                result.BIPOutOut.Count = r.Out;
                result.BIPOutFCout.Count = r.FCOut;
                result.BIPOutSac.Count = r.Sac;
                result.BIPOutSF.Count = r.SF;
                result.BIPOutOther.Count = r.BIPOutOther;
                result.NonBIPSafeTotal.Count = r.NonBIPSafe;
                result.NonBIPSafeBB.Count = r.BB;
                result.NonBIPSafeHBP.Count = r.HBP;
                result.NonBIPSafeOther.Count = r.NonBIPSafeOther;
                result.NonBIPOutTotal.Count = r.NonBIPOut;
                result.NonBIPOutSO.Count = r.SO;
                result.NonBIPOutOther.Count = r.NonBIPOutOther;
                result.AB.Count = r.AB;
                result.G.Count = r.G;
                result.IBB.Count = r.IBB;
                result.K.Count = r.K;
                result.R.Count = r.R;
                result.RBI.Count = r.RBI;
                result.SH.Count = r.SH;
                result.LineOut.Count = r.LineOut;
                result.GroundOut.Count = r.GroundOut;
                result.FlyOut.Count = r.FlyOuts;
                result.PopOut.Count = r.PopOut;
                result.Chase.Count = r.Chase;
                result.Contact.Count = r.Contact;
                result.Miss.Count = r.Miss;
                result.Fouls.Count = r.Fouls;
                result.Swing.Count = r.Swing;
                result.SwingAndMiss.Count = r.SwingAndMiss;
                // The four rate statistics are marked Fraction, so the percentage loop below
                // leaves their values alone.
                result.AVG.Percentage = r.AVG;
                result.AVG.ReportCellType = Model.DataPanel.ReportCellType.Fraction;
                result.OBP.Percentage = r.OBP;
                result.OBP.ReportCellType = Model.DataPanel.ReportCellType.Fraction;
                result.SLG.Percentage = r.SLG;
                result.SLG.ReportCellType = Model.DataPanel.ReportCellType.Fraction;
                result.OPS.Percentage = r.OPS;
                result.OPS.ReportCellType = Model.DataPanel.ReportCellType.Fraction;
                // When there is at least one pitch, each other cell becomes PCT of its count over
                // all pitches in the row. For example, 40 swings out of 100 pitches gives PCT(40,
                // 100). With zero pitches the cells keep their raw counts.
                if(result.TotalPitches.Count > 0)
                {
                    foreach (var cell in result.AllValues)
                    {
                        if (cell.ReportCellType == Model.DataPanel.ReportCellType.Fraction) continue;
                        cell.Percentage = PCT(cell.Count, result.TotalPitches.Count);
                        cell.ReportCellType = Model.DataPanel.ReportCellType.Percentage;
                    }
                }

                // This replaces the value from the loop. Chase is divided by the out-of-zone pitch
                // total, for example PCT(12, 30) for 12 chases on 30 such pitches. It runs even
                // when the row has no pitches.
                result.Chase.Percentage = PCT(r.Chase, TP);
                result.Chase.ReportCellType = Model.DataPanel.ReportCellType.Percentage;

                report.Results.Add(result);
            }
            return report;
        }

        public override async Task<IEnumerable<Model.Games.VideoAsset>> GetPitchAssets(object? result, object? column)
        {
            if (Filter == null)
                throw new ArgumentNullException(nameof(Filter));

            // The casts throw InvalidCastException if the caller passes another row or column
            // type.
            var r = (Model.DataPanel.PlateAppearanceReportResult)result!;
            var col = (Model.DataPanel.PlateAppearanceReportColumn)column!;
            var pitchReportId = (LanvaLix.Baseball.PitchReportId)r.PitchReportId;

            // The query list is rebuilt from the current Filter and indexed by the row's Idd. It
            // matches the query that produced the row only while the filter is unchanged.
            var query = BuildExpression().First()[(int)pitchReportId.Idd];
            var descriptorPlateApp = new LanvaLix.Baseball.PlateAppearancePlaylistDescriptor(pitchReportId, col.ToPlateAppearanceStatistic(), query, LanvaLix.Baseball.Consolidated.Source.EventType.Pitch);
            // GetAll supplies Skip and Take values to page through the playlist. The combined
            // pitches are then converted to video assets.
            var pitches = await Client.GetAll(l =>
            {
                return Client.Baseball.PlateAppearancePlaylist.GeneratePlaylist(descriptorPlateApp, Filter.DataSourceType.ToSynergyClient(), l.Skip, l.Take);
            });
            return await pitches.ToAssets();
        }
    }
}
