/*
 * Builds a fielding report broken down by fielding direction, plus the video playlists behind its
 * cells. BuildExpression turns the current Filter into two query strings, and GetReportData sends
 * both to the fielding report service in one call. FillReportModel turns the returned results into
 * rows: for each direction, one total row followed by one row per ball-in-play quality.
 * GetPitchAssets rebuilds the same expressions, and a row's Idd picks which one its playlist query
 * uses.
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

public class FieldingDirectionReporting(
    DataFilter filter,
    IProgress<string> progressReporter,
    ISynergyClient client,
    ITimeZonesProvider timeZonesProvider
) : DataReport<FieldingReport, LanvaLix.Baseball.Consolidated.Reports.FieldingReportResult>(filter, progressReporter, client, timeZonesProvider), IReportOneExpressionBuilder
{
    /// <summary>
    /// HardSoft value that FillReportModel reads as the direction total rather than a split by
    /// quality; it is also excluded from every enum walk below.
    /// </summary>
    private const int AnyHardSoft = -1;

    /// <summary>
    /// Direction codes 1 to 5, the same range FillReportModel keeps.
    /// </summary>
    private readonly string _fieldingDirectionExp = "fieldingdirections in [1,2,3,4,5]";

    /// <summary>
    /// Always returns two expressions sharing the same filter and touch match: index 0 groups by
    /// direction only, index 1 by direction and hardsoft.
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
                // An empty team player list leaves the fielder part as an empty string instead of
                // an In comparison with no values.
                fielders = Filter.MainPlayerFilter.TeamPlayersIds.Any() ? 
                    DataFilterStringExpression.Build("fielder", CompareOptions.In, 
                        Filter.MainPlayerFilter.TeamPlayersIds.Select(s => DataFilterStringExpression.Oid((string)s)).ToArray()) : string.Empty;
            }
            else
            {
                fielders = DataReportBuilder.GetFieldersExpression(Filter);
            }

            var fieldingdirections = DataFilterStringExpression.And(mainFilter,
                DataFilterStringExpression.Match("touches", fielders, _fieldingDirectionExp));
            var exp = DataFilterStringExpression.Group(fieldingdirections, "fieldingdirections");
            var expHardSoft = DataFilterStringExpression.Group(fieldingdirections, string.Join(", ", "fieldingdirections", "hardsoft"));

            // The add order fixes the indexes that GetPitchAssets reads through Idd.
            exps.Add(exp);
            exps.Add(expHardSoft);
        }
        else
        {
            fielders = DataReportBuilder.GetFieldersExpression(Filter);

            // For a team or a single player the touch must match both fielder and direction.
            var iteratorExpression = DataFilterStringExpression.And(mainFilter,
                DataFilterStringExpression.Match("touches", fielders, _fieldingDirectionExp));

            var exp = DataFilterStringExpression.Group(iteratorExpression, "fieldingdirections");
            var expHardSoft = DataFilterStringExpression.Group(iteratorExpression, string.Join(", ", "fieldingdirections", "hardsoft"));

            exps.Add(exp);
            exps.Add(expHardSoft);
        }

        return exps;
    }

    public override FieldingReport FillReportModel(List<LanvaLix.Baseball.Consolidated.Reports.FieldingReportResult> reports)
    {
        var report = new FieldingReport(Filter);

        // Drops -1 and 0, and the check below skips values above 5, so only directions 1 to 5
        // produce rows.
        foreach (var subFieldingDirectionRow in Enum.GetValues(typeof(FieldingDirectionRow)).Cast<int>()
                     .Except([AnyHardSoft, 0]))
        {
            if (subFieldingDirectionRow > 5) continue;

            // A direction with no matching result still gets a row, built with a null Id; two
            // matching results would make SingleOrDefault throw.
            LanvaLix.Baseball.Consolidated.Reports.FieldingReportResult? fabResult =
                reports.SingleOrDefault(x => x.Id.FieldingDirections == subFieldingDirectionRow && x.Id.HardSoft == AnyHardSoft);

            FieldingReportResult desiFabResult =
                FieldingReportBuilder.FillDesiFieldingReportResult(
                    new FieldingReportResult(FieldingRow.FIELDINGDIRECTION,
                        (FieldingDirectionRow)subFieldingDirectionRow, fabResult?.Id), fabResult);

            report.Results.Add(desiFabResult);

            // Qualities -1, 0 and 3 get no row, so direction 1 yields its total row, then its
            // quality rows, before direction 2 starts.
            foreach (var bipQuality in Enum.GetValues(typeof(BIPQuality)).Cast<int>().Except([AnyHardSoft, 0, 3]))
            {
                LanvaLix.Baseball.Consolidated.Reports.FieldingReportResult? subFabResult =
                    reports.SingleOrDefault(x => x.Id.FieldingDirections == subFieldingDirectionRow && x.Id.HardSoft == bipQuality);

                FieldingReportResult subDesiFabResult =
                    FieldingReportBuilder.FillDesiFieldingReportResult(
                        new FieldingReportResult(FieldingRow.FIELDINGDIRECTION,
                            (FieldingDirectionRow)subFieldingDirectionRow, (BIPQuality)bipQuality, subFabResult?.Id),
                        subFabResult);

                report.Results.Add(subDesiFabResult);
            }
        }
        return report;
    }

    public override async Task<List<LanvaLix.Baseball.Consolidated.Reports.FieldingReportResult>> GetReportData()
    {
        // The returned list holds both total and per-quality results, which FillReportModel tells
        // apart by HardSoft.
        var result = await Client.Baseball.FieldingReport.GenerateFielderDirectionReport(BuildExpression(), Filter.DataSourceType.ToSynergyClient());
        return result;
    }

    public override async Task<IEnumerable<VideoAsset>> GetPitchAssets(object result, object column)
    {
        if (Filter is null)
            throw new ArgumentNullException(nameof(Filter));

        // The casts throw unless result is a FieldingReportResult whose PitchReportId is a
        // FieldingReportId and column is a FieldingReportColumn.
        var fieldingResult = (FieldingReportResult)result;
        var fieldingColumn = (FieldingReportColumn)column;
        var fieldingId = (FieldingReportId)fieldingResult.PitchReportId;
        // Idd 0 selects the direction-only expression and 1 the one with hardsoft; any other value
        // falls outside the two-item list.
        var fieldingExp = BuildExpression()[(int)fieldingId.Idd];

        var descriptor = new FieldingReportPlaylistDescriptor( (FieldingReportId)fieldingResult.PitchReportId, fieldingColumn.ToFieldingReportStatistic(), fieldingExp);

        // The service is called page by page with the Skip and Take values that GetAll supplies.
        var baseballEvents = await Client.GetAll(async l => await Client.Baseball.FieldingPlaylist.GenerateFielderDirectionPlaylist(
            descriptor, Filter.DataSourceType.ToSynergyClient(), l.Skip, l.Take));

        var assets = await baseballEvents.ToAssets();
        return assets;
    }
}
