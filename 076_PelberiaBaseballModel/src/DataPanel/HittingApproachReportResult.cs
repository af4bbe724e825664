/*
 * Represents one row of the hitting approach report and the counters for all its columns. The
 * constructors only forward the major row, one subrow enum (hands, stride, leg kick or swing type)
 * and the report id to the base class. The row fields that ToString reads come from that base.
 * AllValues flattens the counters into a single column order.
 */
using static Pelberia.Baseball.Model.DataPanel.HittingApproachRow;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.DataPanel;

public sealed class HittingApproachReportResult : DataPanelReportResult
{
    //The total row
    public HittingApproachReportResult(object pitchReportId) : base(pitchReportId)
    {
    }
    //One major row with no subrows
    public HittingApproachReportResult(HittingApproachRow hittingApproach, object pitchReportId) : base(hittingApproach, pitchReportId)
    {
    }
    //Hands subrow with no subsubrow
    public HittingApproachReportResult(HittingApproachHands handPosition, object pitchReportId) : base(handPosition, pitchReportId)
    {
    }
    //Stride subrow with no subsubrow
    public HittingApproachReportResult(HittingApproachStride stride, object pitchReportId) : base(stride, pitchReportId)
    {
    }
    //Leg kick subrow with no subsubrow
    public HittingApproachReportResult(HittingApproachLegKick batterLegKick, object pitchReportId) : base(batterLegKick, pitchReportId)
    {
    }
    //Swing type subrow with no subsubrow
    public HittingApproachReportResult(HittingApproachSwingType swingType, object pitchReportId) : base(swingType, pitchReportId)
    {
    }
    /// <summary>
    /// Pairs the major row with a hands subrow. The next three constructors pair the major row with
    /// a stride, leg kick or swing type subrow in the same way.
    /// </summary>
    public HittingApproachReportResult(HittingApproachRow hittingApproach, HittingApproachHands handPosition, object pitchReportId) : base(hittingApproach, handPosition, pitchReportId)
    {
    }
    public HittingApproachReportResult(HittingApproachRow hittingApproach, HittingApproachStride stride, object pitchReportId) : base(hittingApproach, stride, pitchReportId)
    {
    }
    public HittingApproachReportResult(HittingApproachRow hittingApproach, HittingApproachLegKick batterLegKick, object pitchReportId) : base(hittingApproach, batterLegKick, pitchReportId)
    {
    }
    public HittingApproachReportResult(HittingApproachRow hittingApproach, HittingApproachSwingType swingType, object pitchReportId) : base(hittingApproach, swingType, pitchReportId)
    {
    }

    public DataReportValue AllHitting { get; } = new();
    public HittingApproachColumnsClass Overall { get; } = new();
    public HittingApproachColumnsClass GroundBall { get; } = new();
    public HittingApproachColumnsClass LineDrive { get; } = new();
    public HittingApproachColumnsClass FlyBall { get; } = new();
    public HittingApproachColumnsClass Flare { get; } = new();
    public HittingApproachColumnsClass PopUp { get; } = new();
    public HittingApproachColumnsClass Bunts { get; } = new();
    public HittingApproachColumnsClass Other { get; } = new();

    public DataReportValue this[HittingApproachReportColumn column] => this.GetByColumn(column);

    /// <summary>
    /// The column order is AllHitting, then the six values of each group from Overall to Other,
    /// giving 1 + 8 × 6 = 49 values, rebuilt lazily on each read.
    /// </summary>
    public IEnumerable<DataReportValue> AllValues =>
        new[] { AllHitting }
        .Concat(Overall)
        .Concat(GroundBall)
        .Concat(LineDrive)
        .Concat(FlyBall)
        .Concat(Flare)
        .Concat(PopUp)
        .Concat(Bunts)
        .Concat(Other);

    /// <summary>
    /// Pairs the major row with the one subrow that matches it, for example "Stride # " followed by
    /// the stride value. Hands and LegKick resolve through the static imports. OVERALL prints
    /// alone, and any row not listed gives an empty string.
    /// </summary>
    public override string ToString()
    {
        return HittingApproachRow switch
        {
            HittingApproachRow.OVERALL => HittingApproachRow.ToString(),
            Hands => $"{HittingApproachRow} # {HandPosition}",
            HittingApproachRow.Stride => $"{HittingApproachRow} # {Stride}",
            LegKick => $"{HittingApproachRow} # {BatterLegKick}",
            HittingApproachRow.SwingType => $"{HittingApproachRow} # {SwingType}",
            _ => string.Empty
        };
    }
}
