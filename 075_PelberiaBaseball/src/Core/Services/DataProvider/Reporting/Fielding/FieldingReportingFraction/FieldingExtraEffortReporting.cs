/*
 * Builds a fielding report broken down by extra-effort level, plus the video playlists behind its
 * cells. BuildExpression turns the current Filter into two query strings, and GetReportData sends
 * both to the fielding report service in one request. FillReportModel turns the results into rows:
 * for each effort level, one total row followed by one row per ball-in-play quality.
 * GetPitchAssets rebuilds the same expressions and uses a row's Idd to choose which one drives its
 * playlist query.
 */
using Pelberia.Baseball.Data;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataFilters.Expressions;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;
using Pelberia.Client;
using Pelberia.Common;
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static Pelberia.Baseball.Model.DataPanel.FieldingRowGeneral;

namespace Pelberia.Baseball.Core.Services.DataProvider.Reporting.Fielding.FieldingReportingFraction;

public class FieldingExtraEffortReporting(
    DataFilter filter,
    IProgress<string> progressReporter,
    ISynergyClient client,
    ITimeZonesProvider timeZonesProvider
) : DataReport<FieldingReport, LanvaLix.Baseball.Consolidated.Reports.FieldingReportResult>(filter, progressReporter, client, timeZonesProvider), IReportOneExpressionBuilder
{
    /// <summary>
    /// HardSoft value that FillReportModel treats as a level's total row; it is also excluded from
    /// every enum walk below.
    /// </summary>
    private const int AnyHardSoft = -1;
    /// <summary>
    /// Unlike the direction report, effort level 0 is included here.
    /// </summary>
    private readonly string _fieldingExtraEffortExp = "fieldingextraeffort in [0,1,2,3,4]";

    /// <summary>
    /// Always returns two expressions: index 0 groups by effort level only, and index 1 by effort
    /// level and hardsoft, so the add order below matters to GetPitchAssets.
    /// </summary>
    public List<string> BuildExpression()
    {
        var mainFilter = Filter.GetStringExpression();

        string fielders;
        List<string> exps = [];

        if (Filter.MainPlayerFilter.PlayerId.IsEmpty)
        {
            if (Filter.MainPlayerFilter.PlayerType == PlayerFilterType.Team)
            {
                // With no listed team players, the fielder part becomes an empty string.
                fielders = Filter.MainPlayerFilter.TeamPlayersIds.Any() ? 
                    DataFilterStringExpression.Build("fielder", CompareOptions.In, 
                        Filter.MainPlayerFilter.TeamPlayersIds.Select(s => DataFilterStringExpression.Oid((string)s)).ToArray()) : string.Empty;
            }
            else
            {
                // Covers player filters that are neither a chosen player nor a team.
                fielders = DataReportBuilder.GetFieldersExpression(Filter);
            }

            var fieldingextraeffort = DataFilterStringExpression.And(mainFilter,
                DataFilterStringExpression.Match("touches", fielders, _fieldingExtraEffortExp));
            var exp = DataFilterStringExpression.Group(fieldingextraeffort, "fieldingextraeffort");
            var expHardSoft = DataFilterStringExpression.Group(fieldingextraeffort, string.Join(", ", "fieldingextraeffort", "hardsoft"));

            exps.Add(exp);
            exps.Add(expHardSoft);
        }
        else
        {
            fielders = DataReportBuilder.GetFieldersExpression(Filter);

            // For a single player, effort and fielder must match on the same touch.
            var iteratorExpression = DataFilterStringExpression.And(mainFilter,
                DataFilterStringExpression.Match("touches", fielders, _fieldingExtraEffortExp));

            var exp = DataFilterStringExpression.Group(iteratorExpression, "fieldingextraeffort");
            var expHardSoft = DataFilterStringExpression.Group(iteratorExpression, string.Join(", ", "fieldingextraeffort", "hardsoft"));

            exps.Add(exp);
            exps.Add(expHardSoft);
        }

        return exps;
    }

    public override FieldingReport FillReportModel(List<LanvaLix.Baseball.Consolidated.Reports.FieldingReportResult> reports)
    {
        var report = new FieldingReport(Filter);

        // Only -1 is dropped, so every other FieldingExtraEffortRow value, 0 included, gets a
        // total row with no upper cap.
        foreach (var subFieldingExtraEffortRow in Enum.GetValues(typeof(FieldingExtraEffortRow)).Cast<int>().Except([AnyHardSoft]))
        {
            // Missing results still yield a row with a null Id; a duplicate match makes
            // SingleOrDefault throw.
            var fabResult =
                reports.SingleOrDefault(x => x.Id.FieldingExtraEffort == subFieldingExtraEffortRow && x.Id.HardSoft == AnyHardSoft);

            var desiFabResult =
                FieldingReportBuilder.FillDesiFieldingReportResult(
                    new FieldingReportResult(FieldingRow.FIELDINGEXTRAEFFORT, 
                        (FieldingExtraEffortRow)subFieldingExtraEffortRow, fabResult?.Id), fabResult);

            report.Results.Add(desiFabResult);

            // Qualities -1, 0 and 3 are skipped, so each level's total row is followed by rows for
            // the remaining qualities before the next level begins.
            foreach (var bipQuality in Enum.GetValues(typeof(BIPQuality)).Cast<int>().Except([AnyHardSoft, 0, 3]))
            {
                var subFabResult =
                    reports.SingleOrDefault(x => x.Id.FieldingExtraEffort == subFieldingExtraEffortRow && x.Id.HardSoft == bipQuality);

                var subDesiFabResult =
                    FieldingReportBuilder.FillDesiFieldingReportResult(
                        new FieldingReportResult(FieldingRow.FIELDINGEXTRAEFFORT,
                            (FieldingExtraEffortRow)subFieldingExtraEffortRow, (BIPQuality)bipQuality, subFabResult?.Id),
                        subFabResult);

                report.Results.Add(subDesiFabResult);
            }
        }
        return report;
    }

    public override async Task<List<LanvaLix.Baseball.Consolidated.Reports.FieldingReportResult>> GetReportData()
    {
        // Both expressions go in one request; FillReportModel separates totals from per-quality
        // results by HardSoft.
        var result = await Client.Baseball.FieldingReport.GenerateFielderExtraEffortReport(BuildExpression(), Filter.DataSourceType.ToSynergyClient());
        return result;
    }

    public override async Task<IEnumerable<VideoAsset>> GetPitchAssets(object result, object column)
    {
        if (Filter is null)
            throw new ArgumentNullException(nameof(Filter));

        // The casts throw unless result is a FieldingReportResult carrying a FieldingReportId and
        // column is a FieldingReportColumn.
        var fieldingResult = (FieldingReportResult)result;
        var fieldingColumn = (FieldingReportColumn)column;
        var fieldingId = (FieldingReportId)fieldingResult.PitchReportId;
        // Idd 0 selects the effort-only expression and 1 the one with hardsoft.
        var fieldingExp = BuildExpression()[(int)fieldingId.Idd];

        var descriptor = new FieldingReportPlaylistDescriptor( (FieldingReportId)fieldingResult.PitchReportId, fieldingColumn.ToFieldingReportStatistic(), fieldingExp);

        // The playlist is fetched in pages using the Skip and Take that GetAll passes in, and the
        // events are then turned into video assets.
        var baseballEvents = await Client.GetAll(async l => await Client.Baseball.FieldingPlaylist.GenerateFielderExtraEffortPlaylist(
            descriptor, Filter.DataSourceType.ToSynergyClient(), l.Skip, l.Take));

        var assets = await baseballEvents.ToAssets();
        return assets;
    }
}
