/*
 * Builds the overall fielding report. BuildExpression turns the current filter into five query
 * expressions. GetReportData sends them in one request. FillReportModel picks result rows by their
 * Idd to build the summary, hard/soft, direction, type and extra-effort rows. FillReportModel
 * expects a row's Idd to equal the position of the expression that produced it, and GetPitchAssets
 * relies on the same match to rebuild a row's expression when fetching its video playlist.
 */
using static Pelberia.Baseball.Data.Extensions;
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
using LanvaLix.Baseball.Consolidated.Reports;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static Pelberia.Baseball.Model.DataPanel.FieldingRowGeneral;
using FieldingReportResult = LanvaLix.Baseball.Consolidated.Reports.FieldingReportResult;
using DataPanelFieldingReportResult = Pelberia.Baseball.Model.DataPanel.FieldingReportResult;

namespace Pelberia.Baseball.Core.Services.DataProvider.Reporting.Fielding.FieldingReportingFraction;

public class FieldingOverallReporting : DataReport<FieldingReport, FieldingReportResult>,
    IReportOneExpressionBuilder
{
    /// <summary>
    /// Sentinel for a row not split by hard/soft; the direction, type and extra-effort rows must
    /// carry it, and the hard/soft loop skips it.
    /// </summary>
    private const int AnyHardSoft = -1;
    /// <summary>
    /// Idd values 0 to 4 are positions in BuildExpression's list: overall, overall grouped by
    /// hard/soft, direction, type and extra effort.
    /// </summary>
    private const int FieldingOverallIdd = 0; // GBB or PU
    private const int FieldingOverallHardSoftIdd = 1; // GBB or PU hard/soft = soft
    /// <summary>
    /// Like AnyHardSoft, -1 marks a row not split by direction; the other Any constants below do
    /// the same for type and extra effort.
    /// </summary>
    private const int AnyFieldingDirection = -1;
    private const int LocalFieldingDirectionIdd = 2; // GBB or PU from any to left/right

    private const int LocalFieldingDirectionMovingInAndLeftIdd = 3; // GBB or PU moving in to your left
    private const int LocalFieldingDirectionMovingInAndLeftHardSoftIdd = 4; // GBB or PU moving in to your left hard/soft = soft
    private const int LocalFieldingDirectionMovingInAndRightIdd = 5; // GBB or PU moving in to your right
    private const int LocalFieldingDirectionMovingInAndRightHardSoftIdd = 6; // GBB or PU moving in to your right hard/soft = soft
    private const int LocalFieldingDirectionMovingBackAndLeftIdd = 7; // GBB or PU moving back to your left
    private const int LocalFieldingDirectionMovingBackAndLeftHardSoftIdd = 8; // GBB or PU moving back to your left hard/soft = soft
    private const int LocalFieldingDirectionMovingBackAndRightIdd = 9; // GBB or PU moving back to your right
    private const int LocalFieldingDirectionMovingBackAndRightHardSoftIdd = 10; // GBB or PU moving back to your right hard/soft = soft
    private const int AnyFieldingType = -1;
    private const int AnyFieldingExtraEffort = -1;
    private const int LocalFieldingTypeIdd = 3; // GBB or PU grounder, line drive, pop up, bunt
    private const int LocalFieldingExtraEffortIdd = 4; // GBB or PU off balance or diving

    /// <summary>
    /// Joins two equality tests on fieldingdirections with and, here moving in and moving left; the
    /// three fields below pair the other in/back and left/right directions the same way.
    /// </summary>
    private readonly string FieldingDirectionMovingInAndLeftExp =
        $"{"fieldingdirections"} eq {(int)FieldingDirectionRow.MovingIn} and {"fieldingdirections"} eq {(int)FieldingDirectionRow.MovingLeft}";
    private readonly string FieldingDirectionMovingInAndRightExp =
        $"{"fieldingdirections"} eq {(int)FieldingDirectionRow.MovingIn} and {"fieldingdirections"} eq {(int)FieldingDirectionRow.MovingRight}";
    private readonly string FieldingDirectionMovingBackAndLeftExp =
        $"{"fieldingdirections"} eq {(int)FieldingDirectionRow.MovingBack} and {"fieldingdirections"} eq {(int)FieldingDirectionRow.MovingLeft}";
    private readonly string FieldingDirectionMovingBackAndRightExp =
        $"{"fieldingdirections"} eq {(int)FieldingDirectionRow.MovingBack} and {"fieldingdirections"} eq {(int)FieldingDirectionRow.MovingRight}";

    /// <summary>
    /// Category lists for a touch's fielding type, direction and extra effort; their codes go into
    /// the query as they stand.
    /// </summary>
    private static readonly string FieldingTypeOverallExp =
        $"{"fieldingtype"} in [{1},{4},{3},{7}]";
    private static readonly string FieldingDirectionOverallExp =
        $"{"fieldingdirections"} in [{1},{2},{3},{4},{5}]";
    private static readonly string FieldingExtraEffortOverallExp =
        $"{"fieldingextraeffort"} in [{0},{1},{2},{3},{4}]";
    /// <summary>
    /// A touch passes if it falls in any one of the three lists, so the summary counts touches with
    /// a listed type, direction or extra effort, not only those with all three.
    /// </summary>
    private static readonly string FieldingAllOverallExp = $"({FieldingTypeOverallExp} or {FieldingDirectionOverallExp} or {FieldingExtraEffortOverallExp})";

    public FieldingOverallReporting(DataFilter filter, IProgress<string> progressReporter, ISynergyClient client, ITimeZonesProvider timeZonesProvider) :
        base(filter, progressReporter, client, timeZonesProvider)
    {
    }

    public List<string> BuildExpression()
    {
        // Conditions shared by the whole filter, joined with and onto each of the five
        // expressions.
        var generalExpression = Filter.GetStringExpression();
        string fielderExpression;

        var expressions = new List<string>();

        // With no single player chosen, the fielder test comes either from the team's player list
        // or from the report builder.
        if (Filter.MainPlayerFilter.PlayerId.IsEmpty)
        {
            if (Filter.MainPlayerFilter.PlayerType == PlayerFilterType.Team)
            {
                // Team mode puts each team player's id into one in test; a team with no player ids
                // gives an empty fielder test, which is passed to Match as is.
                fielderExpression = Filter.MainPlayerFilter.TeamPlayersIds.Any()
                    ? DataFilterStringExpression.Build("fielder", CompareOptions.In,
                        Filter.MainPlayerFilter.TeamPlayersIds.Select(s => DataFilterStringExpression.Oid(s)).ToArray())
                    : string.Empty;
            }
            else
            {
                fielderExpression = DataReportBuilder.GetFieldersExpression(Filter);
            }

            // Match applies the fielder test and the category test within touches. The order of
            // the Adds fixes each expression's index, which must equal the Idd constants: e1 is 0,
            // e2 1, e3 2, e4 3 and e5 4.
            var e1 = DataFilterStringExpression.And(generalExpression,
                DataFilterStringExpression.Match("touches", fielderExpression, FieldingAllOverallExp));
            expressions.Add(e1);
            // Same query as e1 but grouped by hardsoft, giving one row per hard/soft value that
            // FillReportModel reads under FieldingOverallHardSoftIdd.
            var e2 = DataFilterStringExpression.Group(e1, "hardsoft");
            expressions.Add(e2);

            var e3 = DataFilterStringExpression.And(generalExpression,
                DataFilterStringExpression.Match("touches", fielderExpression, FieldingDirectionOverallExp));
            expressions.Add(e3);
            var e4 = DataFilterStringExpression.And(generalExpression,
                DataFilterStringExpression.Match("touches", fielderExpression, FieldingTypeOverallExp));
            expressions.Add(e4);
            var e5 = DataFilterStringExpression.And(generalExpression,
                DataFilterStringExpression.Match("touches", fielderExpression, FieldingExtraEffortOverallExp));
            expressions.Add(e5);
        }
        else
        {
            // For a chosen player the fielder test always comes from the report builder; the five
            // expressions then follow in the same order as above.
            fielderExpression = DataReportBuilder.GetFieldersExpression(Filter);

            // For a chosen player, too, the category test must match the fielder on the same touch.
            var e1 = DataFilterStringExpression.And(generalExpression,
                DataFilterStringExpression.Match("touches", fielderExpression, FieldingAllOverallExp));
            expressions.Add(e1);
            var e2 = DataFilterStringExpression.Group(e1, "hardsoft");
            expressions.Add(e2);

            var e3 = DataFilterStringExpression.And(generalExpression,
                DataFilterStringExpression.Match("touches", fielderExpression, FieldingDirectionOverallExp));
            expressions.Add(e3);
            var e4 = DataFilterStringExpression.And(generalExpression,
                DataFilterStringExpression.Match("touches", fielderExpression, FieldingTypeOverallExp));
            expressions.Add(e4);
            var e5 = DataFilterStringExpression.And(generalExpression,
                DataFilterStringExpression.Match("touches", fielderExpression, FieldingExtraEffortOverallExp));
            expressions.Add(e5);
        }

        return expressions;
    }

    public override FieldingReport FillReportModel(List<FieldingReportResult> reports)
    {
        // Rows are added in a fixed order: summary, then the hard/soft rows, then direction, type
        // and extra effort.
        var model = new FieldingReport(Filter);

        // Overall Fielding

        // Summary
        var brs = reports.SingleOrDefault(x => x.Id.Idd == FieldingOverallIdd);
        // SingleOrDefault gives null when no row has this Idd and throws if more than one does;
        // the null result and id are still passed on, so the row is added either way.
        var fbrr = FieldingReportBuilder.FillDesiFieldingReportResult(new DataPanelFieldingReportResult(FieldingRow.OVERALL, brs?.Id), brs);
        model.Results.Add(fbrr);

        // Hard/Soft
        foreach (var bipQuality in Enum.GetValues(typeof(BIPQuality)).Cast<int>()
                     .Except(new[] { AnyHardSoft, (int)BIPQuality.None, (int)BIPQuality.Medium }))
        {
            // The loop walks the BIPQuality values left after removing -1, None and Medium, adding
            // one row per remaining quality, each matched on both Idd and HardSoft.
            var fr = reports.SingleOrDefault(x => x.Id.Idd == FieldingOverallHardSoftIdd && x.Id.HardSoft == bipQuality);
            var fbrr1 = FieldingReportBuilder.FillDesiFieldingReportResult(
                new DataPanelFieldingReportResult(FieldingRow.OVERALL, (BIPQuality)bipQuality, fr?.Id), fr);
            model.Results.Add(fbrr1);
        }

        // Direction
        var fdr = reports.SingleOrDefault(x => x.Id.Idd == LocalFieldingDirectionIdd && x.Id.FieldingDirections == AnyFieldingDirection && x.Id.HardSoft == AnyHardSoft);
        // Only the row whose FieldingDirections and HardSoft are both -1 is taken, the one not
        // split by direction or hard/soft; type and extra effort below are picked the same way.
        var fbrrt = FieldingReportBuilder.FillDesiFieldingReportResult(new DataPanelFieldingReportResult(FieldingRow.FIELDINGDIRECTION, fdr?.Id), fdr);
        model.Results.Add(fbrrt);

        // Type
        var ftr = reports.SingleOrDefault(x => x.Id.Idd == LocalFieldingTypeIdd && x.Id.FieldingType == AnyFieldingType && x.Id.HardSoft == AnyHardSoft);
        var fbrrty = FieldingReportBuilder.FillDesiFieldingReportResult(new DataPanelFieldingReportResult(FieldingRow.FIELDINGTYPE, ftr?.Id), ftr);
        model.Results.Add(fbrrty);

        // Extra Effort
        var fer = reports.SingleOrDefault(x => x.Id.Idd == LocalFieldingExtraEffortIdd && x.Id.FieldingExtraEffort == AnyFieldingExtraEffort && x.Id.HardSoft == AnyHardSoft);
        var fbrre = FieldingReportBuilder.FillDesiFieldingReportResult(new DataPanelFieldingReportResult(FieldingRow.FIELDINGEXTRAEFFORT, fer?.Id), fer);
        model.Results.Add(fbrre);

        return model;
    }

    public override async Task<List<FieldingReportResult>> GetReportData()
    {
        // A fielding touch only comes from a ball in play or a bunt, both pitch events; without
        // the pitch event type no request is sent and an empty list is returned.
        if (!Filter.EventTypesFilter.IsEventTypeSelected(AtBatEventType.Pitch))
            return await Task.FromResult(new System.Collections.Generic.List<FieldingReportResult>());
        // All five expressions go out in one request, with the filter's data source type converted
        // for the client call.
        var result = await Client.Baseball.FieldingReport.GenerateReport(BuildExpression(), Filter.DataSourceType.ToSynergyClient());
        return result;
    }

    public override async Task<IEnumerable<VideoAsset>> GetPitchAssets(object result, object column)
    {
        // Checked first because both BuildExpression and the data source type read Filter.
        if (Filter == null)
            throw new ArgumentNullException(nameof(Filter));
        // These casts throw InvalidCastException if the panel passes a result or column of another
        // type.
        var res = (DataPanelFieldingReportResult)result;
        var col = (FieldingReportColumn)column;
        var reportId = (FieldingReportId)res.PitchReportId;
        // The row's Idd picks its expression by position in a freshly built list, e.g. a direction
        // row with Idd 2 gets e3. The playlist therefore reflects the filter as it is now, which
        // may differ from when the report ran.
        var exp = BuildExpression()[(int)reportId.Idd];
        var descriptor = new FieldingReportPlaylistDescriptor((FieldingReportId)res.PitchReportId, col.ToFieldingReportStatistic(), exp);
        // GetAll supplies the Skip and Take values through l for each playlist request it makes.
        var entities = await Client.GetAll<BaseballEventEntity>((l) =>
                       Client.Baseball.FieldingPlaylist.GenerateFielderPlaylist(descriptor, Filter.DataSourceType.ToSynergyClient(), l.Skip, l.Take));
        // The gathered event entities are turned into video assets by the report builder.
        return await DataReportBuilder.ToAssets(entities);
    }
}
