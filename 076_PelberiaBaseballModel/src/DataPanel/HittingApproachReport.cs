/*
 * Defines the hitting approach report, which binds a data filter to the HittingApproach report
 * kind and yields HittingApproachReportResult rows. It also defines the six-value column group
 * that those rows hold for each ball-in-play category.
 */
using static Pelberia.Baseball.Model.DataPanel.HittingApproachHands;
using static Pelberia.Baseball.Model.DataPanel.HittingApproachLegKick;
using static Pelberia.Baseball.Model.DataPanel.HittingApproachRow;
using static Pelberia.Baseball.Model.DataPanel.HittingApproachStride;
using static Pelberia.Baseball.Model.DataPanel.HittingApproachSwingType;
using Pelberia.Baseball.Model.DataFilters;
using System.Collections;

namespace Pelberia.Baseball.Model.DataPanel;

public class HittingApproachColumnsClass : IEnumerable<DataReportValue>
{
    public IEnumerator<DataReportValue> GetEnumerator()
    {
        return Values.GetEnumerator();
    }
    IEnumerator IEnumerable.GetEnumerator()
    {
        return Values.GetEnumerator();
    }
    /// <summary>
    /// Yields the same get-only instances on each pass in a fixed order: AllBIP, then hard through
    /// very soft, then OtherHit. Results concatenate their groups in this order.
    /// </summary>
    private IEnumerable<DataReportValue> Values
    {
        get
        {
            yield return AllBIP;
            yield return HardHit;
            yield return MediumHit;
            yield return SoftHit;
            yield return VerySoftHit;
            yield return OtherHit;
        }
    }
    public DataReportValue AllBIP { get; } = new();
    public DataReportValue HardHit { get; } = new();
    public DataReportValue MediumHit { get; } = new();
    public DataReportValue SoftHit { get; } = new();
    public DataReportValue VerySoftHit { get; } = new();
    public DataReportValue OtherHit { get; } = new();
}

public sealed class DesiHittingReport : DataPanelReport<HittingApproachReportResult>
{
    public DesiHittingReport(DataFilter filter) : base(filter)
    {
    }
    public override DataPanelReports ReportType => DataPanelReports.HittingApproach;
}
