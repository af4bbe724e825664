/*
 * Builds a fielding report that splits fielder touches by fielding type and by batted-ball
 * hard/soft quality. BuildExpression turns the current filter into two grouped query expressions
 * over touches with fielding types 1, 4, 3 or 7: one grouped by fielding type alone and one
 * grouped by fielding type and hardsoft. GetReportData sends both expressions to the fielding
 * report service. FillReportModel turns the returned rows into table rows, and GetPitchAssets
 * rebuilds the same expressions to fetch the video behind a chosen cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Baseball.Core.Services.DataProvider;
using Pelberia.Baseball.Data;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataFilters.Expressions;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated.Reports;
using Pelberia.Client;
using Pelberia.Common;
using DataFilter = Pelberia.Baseball.Model.DataFilters.DataFilter;
using FieldingReport = Pelberia.Baseball.Model.DataPanel.FieldingReport;
using FieldingReportResult = LanvaLix.Baseball.Consolidated.Reports.FieldingReportResult;
using DataPanelFieldingReportResult = Pelberia.Baseball.Model.DataPanel.FieldingReportResult;
using Formatter = Pelberia.Baseball.Model.DataFilters.Expressions.DataFilterStringExpression;

namespace Pelberia.Baseball.Core.Services.DataProvider.Reporting.Fielding.FieldingReportingFraction
{
    public class FieldingFieldingTypeReporting(DataFilter filter, IProgress<string> progressReporter, IPelberiaClient client, ITimeZonesProvider timeZonesProvider) : DataReport<FieldingReport, FieldingReportResult>(filter, progressReporter, client, timeZonesProvider), IReportOneExpressionBuilder
    {
        /// <summary>
        /// FillReportModel treats a row whose HardSoft equals this value as the total for its
        /// fielding type. The value is also dropped from the enum values it iterates.
        /// </summary>
        private const int AnyHardSoft = -1;
        private readonly string _fieldingTypeExp = "fieldingtype in [1,4,3,7]";

        public List<string> BuildExpression()
        {
            var filterExpression = Filter.GetStringExpression();
            var statisticExpressions = new List<string>();

            // With no single player chosen, the fielder match for team-player filters comes from
            // the team's player ids, and is empty when that list is empty. Other filter types use
            // DataReportBuilder. With a player chosen, only DataReportBuilder is used, and both
            // branches then build the same two groups.
            if (Filter.MainPlayerFilter.PlayerId.IsEmpty)
            {
                string fielderMatchExpression;
                if (Filter.MainPlayerFilter.PlayerType == PlayerFilterType.TeamPlayers)
                {
                    fielderMatchExpression = Filter.MainPlayerFilter.TeamPlayersIds.Any() ? Formatter.Build("fielder",CompareOptions.In, Filter.MainPlayerFilter.TeamPlayersIds.Select(s => Formatter.Oid((string)s)).ToArray()) : string.Empty;
                }
                else
                {
                    fielderMatchExpression = DataReportBuilder.GetFieldersExpression(Filter);
                }

                var exp1 = Formatter.And(filterExpression, Formatter.Match("touches", fielderMatchExpression, _fieldingTypeExp));

                // The order of additions matters. Index 0 is the fielding-type grouping and index
                // 1 the type-plus-hardsoft grouping, and GetPitchAssets picks an expression from
                // this list by the result key's Idd.
                var teamsGrupedBypitches = Formatter.Group(exp1, "fieldingtype");
                statisticExpressions.Add(teamsGrupedBypitches);

                var teamsGrupedBypitches1 = Formatter.Group(exp1, string.Join(", ",
                    "fieldingtype",
                    "hardsoft"));

                statisticExpressions.Add(teamsGrupedBypitches1);
            }
            else
            {
                var fielderMatchExpression = DataReportBuilder.GetFieldersExpression(Filter);
                var exp1 = Formatter.And(filterExpression, Formatter.Match("touches", fielderMatchExpression, _fieldingTypeExp));

                var teamsGrupedBypitches = Formatter.Group(exp1, "fieldingtype");
                statisticExpressions.Add(teamsGrupedBypitches);

                var teamsGrupedBypitches1 = Formatter.Group(exp1, string.Join(", ",
                    "fieldingtype",
                    "hardsoft"));

                statisticExpressions.Add(teamsGrupedBypitches1);
            }


            return statisticExpressions;
        }

        public override FieldingReport FillReportModel(List<FieldingReportResult> reports)
        {
            var reportModel = new FieldingReport(this.Filter);

            // Walks the fielding-type enum values except -1 and None. For each type it adds the
            // total row, matched on HardSoft -1, and then that type's quality rows, so the model
            // reads type total, then its qualities. A missing row passes a null report and a null
            // id to the builder. Duplicate keys make SingleOrDefault throw.
            foreach (var subFieldingTypeRow in ((int[])Enum.GetValues(typeof(FieldingRowGeneral.FieldingTypeRow))).Except([AnyHardSoft, (int)FieldingRowGeneral.FieldingTypeRow.None]))
            {
                var report = reports.SingleOrDefault(x => x.Id.FieldingType == subFieldingTypeRow && x.Id.HardSoft == AnyHardSoft);
                var subDesiResult = FieldingReportBuilder.FillDesiFieldingReportResult(new DataPanelFieldingReportResult(FieldingRowGeneral.FieldingRow.FIELDINGTYPE, (FieldingRowGeneral.FieldingTypeRow)subFieldingTypeRow, report?.Id), report);

                reportModel.Results.Add(subDesiResult);

                // Quality values skip -1 and the integer values of both None members.
                foreach (var bipQuality in ((int[])Enum.GetValues(typeof(FieldingRowGeneral.BIPQuality))).Except([AnyHardSoft, (int)FieldingRowGeneral.FieldingTypeRow.None, (int)FieldingRowGeneral.BIPQuality.None]))
                {
                    var subReport = reports.SingleOrDefault(x => x.Id.FieldingType == subFieldingTypeRow && x.Id.HardSoft == bipQuality);
                    var subDesiResult1 = FieldingReportBuilder.FillDesiFieldingReportResult(new DataPanelFieldingReportResult(FieldingRowGeneral.FieldingRow.FIELDINGTYPE, (FieldingRowGeneral.FieldingTypeRow)subFieldingTypeRow, (FieldingRowGeneral.BIPQuality)bipQuality, subReport?.Id), subReport);

                    reportModel.Results.Add(subDesiResult1);
                }
            }

            return reportModel;
        }

        public override async Task<List<FieldingReportResult>> GetReportData()
        {
            // Both grouped expressions go out in one request, and the call cannot be cancelled.
            var response = await this.Client.Baseball.FieldingReport.GenerateFielderReport(BuildExpression(), Filter.DataSourceType.ToSynergyClient(), CancellationToken.None);

            return response;
        }

        public override async Task<IEnumerable<VideoAsset>> GetPitchAssets(object result, object column)
        {
            if (Filter == null)
            {
                throw new ArgumentNullException(nameof(Filter));
            }

            // These casts throw if the caller passes a row or column of any other type.
            var reportResult = (DataPanelFieldingReportResult)result;
            var reportConfig = (FieldingReportColumn)column;
            var reportResultKey = (FieldingReportId)reportResult.PitchReportId;

            // The expression is rebuilt from the current Filter rather than kept from
            // GetReportData. Idd selects the grouping that produced the row, and a value outside
            // the list's range throws.
            var expression = this.BuildExpression()[(int)reportResultKey.Idd];
            var descriptor = new FieldingReportPlaylistDescriptor((FieldingReportId)reportResult.PitchReportId, reportConfig.ToFieldingReportStatistic(), expression);
            // GetAll supplies the Skip and Take paging values to each playlist request, and the
            // expression narrows the playlist to the same touches the report counted.
            var response = await this.Client.GetAll(l => this.Client.Baseball.FieldingPlaylist.GenerateFielderPlaylist(descriptor, Filter.DataSourceType.ToSynergyClient(), l.Skip, l.Take, CancellationToken.None));
            // Converts the playlist response into video assets for the selected cell.
            var result1 = await response.ToAssets(CancellationToken.None);

            return result1;
        }
    }
}
