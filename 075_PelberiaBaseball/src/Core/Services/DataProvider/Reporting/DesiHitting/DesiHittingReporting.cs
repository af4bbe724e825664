using Pelberia.Baseball.App;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataFilters.Expressions;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;
using Pelberia.Client;
using Pelberia.Common;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated.Reports;
using ReportingExtensions = Pelberia.Baseball.Data.Extensions;

namespace Pelberia.Baseball.Core.Services.DataProvider.Reporting.DesiHitting;

/// <summary>
/// Builds the hitting approach report rows (overall, then a super header and one row per enum value
/// for each of hand position, stride, leg kick and swing type) and fetches the video clips behind a
/// cell. Laid out as the pitching report is.
/// </summary>
public class DesiHittingReporting : DataReport<DesiHittingReport, HittingReportResult>, IReportMultiExpressionBuilder
{
    /// <summary>
    /// Positions in the list returned by BuildExpression; a row's Id.Idd is matched against them and
    /// GetPitchAssets uses Idd to pick the query expression again.
    /// </summary>
    private const int HittingRowOverallIndex = 0;
    private const int HittingRowHandsIndex = 1;
    private const int HittingRowStrideIndex = 3;
    private const int HittingRowLegKickIndex = 5;
    private const int HittingRowSwingTypeIndex = 7;

    public DesiHittingReporting(DataFilter filter, IProgress<string> progressReporter, IPelberiaClient client, ITimeZonesProvider timeZonesProvider, IConfigurationProvider configurationProvider)
        : base(filter, progressReporter, client, timeZonesProvider)
    {
    }

    /// <summary>
    /// One list in a fixed order: parent at 0, then an expression and its group for each trait, at
    /// 1/2, 3/4, 5/6 and 7/8. The Unknown value (0) of each trait gets no row and no query.
    /// </summary>
    public List<List<string>> BuildExpression()
    {
        var parentExpression = Filter.GetStringExpression();
        var (hands, handsGroup) = Trait<HittingApproachHands>(parentExpression, ExpressionKeywords.HandPosition);
        var (stride, strideGroup) = Trait<HittingApproachStride>(parentExpression, ExpressionKeywords.Stride);
        var (legKick, legKickGroup) = Trait<HittingApproachLegKick>(parentExpression, ExpressionKeywords.BatterLegKick);
        var (swingType, swingTypeGroup) = Trait<HittingApproachSwingType>(parentExpression, ExpressionKeywords.SwingType);

        return
        [
            [parentExpression, hands, handsGroup, stride, strideGroup, legKick, legKickGroup, swingType, swingTypeGroup]
        ];
    }

    private static (string Expression, string Group) Trait<T>(string parentExpression, string keyword) where T : struct, Enum
    {
        var values = Enum.GetValues<T>().Select(x => Convert.ToInt32(x)).Where(x => x != 0).ToArray();
        var expression = DataFilterStringExpression.Build(DataFilterStringExpression.And(parentExpression, keyword), values);
        return (expression, DataFilterStringExpression.Group(expression, keyword));
    }

    /// <summary>
    /// The report covers pitches only, so no service call is made unless the Pitch event type is
    /// selected in the filter.
    /// </summary>
    public override async Task<List<HittingReportResult>> GetReportData()
    {
        if (!Filter.EventTypesFilter.IsEventTypeSelected(AtBatEventType.Pitch))
        {
            return new List<HittingReportResult>();
        }

        return await Client.Baseball.HittingReport
            .GenerateReport(BuildExpression().First(), Filter.DataSourceType.ToSynergyClient());
    }

    /// <summary>
    /// Rows in display order: each super header comes before its value rows, and each value row's
    /// percentages use the counts of its super header.
    /// </summary>
    public override DesiHittingReport FillReportModel(List<HittingReportResult> reports)
    {
        var model = new DesiHittingReport(Filter);

        var overall = reports.SingleOrDefault(x => x.Id.Idd == HittingRowOverallIndex);
        model.Results.Add(FillRow(new HittingApproachReportResult(HittingApproachRow.OVERALL, overall?.Id), overall, null));

        AddTrait(model, reports, HittingRowHandsIndex, HittingApproachRow.Hands, r => r.Id.HandPosition,
            (v, id) => new HittingApproachReportResult(HittingApproachRow.Hands, (HittingApproachHands)v, id));
        AddTrait(model, reports, HittingRowStrideIndex, HittingApproachRow.Stride, r => r.Id.Stride,
            (v, id) => new HittingApproachReportResult(HittingApproachRow.Stride, (HittingApproachStride)v, id));
        AddTrait(model, reports, HittingRowLegKickIndex, HittingApproachRow.LegKick, r => r.Id.BatterLegKick,
            (v, id) => new HittingApproachReportResult(HittingApproachRow.LegKick, (HittingApproachLegKick)v, id));
        AddTrait(model, reports, HittingRowSwingTypeIndex, HittingApproachRow.SwingType, r => r.Id.SwingType,
            (v, id) => new HittingApproachReportResult(HittingApproachRow.SwingType, (HittingApproachSwingType)v, id));

        return model;
    }

    /// <summary>
    /// The super header is found by Idd; its value rows by the trait value, one per enum value other
    /// than 0. A value the service did not return gives a row with a null Id and no counts.
    /// </summary>
    private void AddTrait(DesiHittingReport model, List<HittingReportResult> reports, int headerIndex, HittingApproachRow row,
        Func<HittingReportResult, int> traitOf, Func<int, object?, HittingApproachReportResult> createRow)
    {
        var headerReport = reports.SingleOrDefault(x => x.Id.Idd == headerIndex);
        var header = FillRow(new HittingApproachReportResult(row, headerReport?.Id), headerReport, null);
        model.Results.Add(header);

        var values = row switch
        {
            HittingApproachRow.Hands => Enum.GetValues<HittingApproachHands>().Cast<int>(),
            HittingApproachRow.Stride => Enum.GetValues<HittingApproachStride>().Cast<int>(),
            HittingApproachRow.LegKick => Enum.GetValues<HittingApproachLegKick>().Cast<int>(),
            _ => Enum.GetValues<HittingApproachSwingType>().Cast<int>(),
        };

        foreach (var value in values.Where(x => x != 0))
        {
            var report = reports.SingleOrDefault(x => x.Id.Idd == headerIndex + 1 && traitOf(x) == value);
            model.Results.Add(FillRow(createRow(value, report?.Id), report, header));
        }
    }

    /// <summary>
    /// Copies the counts of r into line. A header row's cells are shares of its own ball-in-play
    /// total; a value row's cells are shares of the matching cell of its super header.
    /// </summary>
    private HittingApproachReportResult FillRow(HittingApproachReportResult line, HittingReportResult? r, HittingApproachReportResult? header)
    {
        if (r == null)
            return line;

        Copy(line.Overall, r.Overall);
        Copy(line.GroundBall, r.GroundBall);
        Copy(line.LineDrive, r.LineDrive);
        Copy(line.FlyBall, r.FlyBall);
        Copy(line.Flare, r.Flare);
        Copy(line.PopUp, r.PopUp);
        Copy(line.Bunts, r.Bunt);
        Copy(line.Other, r.Other);
        line.AllHitting.Count = line.Overall.AllBIP.Count;

        if (header == null)
        {
            foreach (var cell in line.AllValues)
                cell.Percentage = PCT(cell.Count, line.AllHitting.Count);
        }
        else
        {
            foreach (var (cell, headerCell) in line.AllValues.Zip(header.AllValues))
                cell.Percentage = PCT(cell.Count, headerCell.Count);
        }

        return line;
    }

    private static void Copy(HittingApproachColumnsClass columns, HittingGrid? grid)
    {
        if (grid == null)
            return;

        columns.AllBIP.Count = grid.AllBIP;
        columns.HardHit.Count = grid.HardHit;
        columns.MediumHit.Count = grid.MediumHit;
        columns.SoftHit.Count = grid.SoftHit;
        columns.VerySoftHit.Count = grid.VerySoftHit;
        columns.OtherHit.Count = grid.OtherHit;
    }

    /// <summary>
    /// Fetches every playlist event of one cell. result must be a HittingApproachReportResult and
    /// column a HittingApproachReportColumn.
    /// </summary>
    public override async Task<IEnumerable<VideoAsset>> GetPitchAssets(object result, object column)
    {
        var line = (HittingApproachReportResult)result;
        var hittingId = (HittingReportId)line.PitchReportId;
        var expression = BuildExpression().First()[(int)hittingId.Idd];

        var descriptor = new HittingReportPlaylistDescriptor(
            hittingId,
            ReportingExtensions.ToHittingReportStatistic((HittingApproachReportColumn)column),
            expression);

        var allEvents = await Client.GetAll(
            loadOptions => Client.Baseball.HittingPlaylist.GeneratePlaylist(descriptor,
                Filter.DataSourceType.ToSynergyClient(), loadOptions.Skip, loadOptions.Take));

        return await allEvents.ToAssets();
    }
}
