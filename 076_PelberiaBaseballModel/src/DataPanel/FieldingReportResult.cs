/*
 * Holds one row of the fielding report: its major row, an optional subrow, an optional
 * ball-in-play quality, and the counters for every column. Each constructor picks a row level from
 * its arguments. A major row alone is Total, a major row with one subrow or a quality is SubTotal,
 * and a major row with both a subrow and a quality is Major_SubSubTotal. AllValues flattens the
 * counters into one column order, and ToString builds a key from whichever row fields are set.
 */
using static Pelberia.Baseball.Model.DataPanel.FieldingRowGeneral;

namespace Pelberia.Baseball.Model.DataPanel;

public sealed class FieldingReportResult : DataPanelReportResult
{
    //New constructors using row/subrow enums
    public FieldingReportResult(object pitchReportId) : base(pitchReportId)
    {
    }
    /// <summary>
    /// Sets the major row only; every subrow field keeps its None default and BipQuality stays
    /// Empty, so ToString prints just the major row.
    /// </summary>
    public FieldingReportResult(FieldingRow fieldingRow, object pitchReportId) : base(fieldingRow, pitchReportId)
    {
        MyResultType = MajorRowAndSubRow.Total;
        FieldingRow = fieldingRow;
        PitchReportId = pitchReportId;
    }
    /// <summary>
    /// A quality without a subrow still counts as SubTotal, and ToString then prints, for example,
    /// "OVERALL # Hard".
    /// </summary>
    public FieldingReportResult(FieldingRow fieldingRow, BIPQuality bIPQuality, object pitchReportId) : base(fieldingRow, bIPQuality, pitchReportId)
    {
        MyResultType = MajorRowAndSubRow.SubTotal;
        FieldingRow = fieldingRow;
        BipQuality = bIPQuality;
        PitchReportId = pitchReportId;
    }
    /// <summary>
    /// Each constructor sets at most one subrow kind, so at most one of FieldingTypeRow,
    /// FieldingDirectionRow and FieldingExtraEffortRow differs from None.
    /// </summary>
    public FieldingReportResult(FieldingRow fieldingRow, FieldingTypeRow subFieldingTypeRow, object pitchReportId) : base(fieldingRow, subFieldingTypeRow, pitchReportId)
    {
        MyResultType = MajorRowAndSubRow.SubTotal;
        FieldingRow = fieldingRow;
        FieldingTypeRow = subFieldingTypeRow;
        PitchReportId = pitchReportId;
    }
    public FieldingReportResult(FieldingRow fieldingRow, FieldingTypeRow subFieldingTypeRow, BIPQuality bIPQuality, object pitchReportId) : base(fieldingRow, 
        subFieldingTypeRow, bIPQuality, pitchReportId)
    {
        MyResultType = MajorRowAndSubRow.Major_SubSubTotal;
        FieldingRow = fieldingRow;
        FieldingTypeRow = subFieldingTypeRow;
        BipQuality = bIPQuality;
        PitchReportId = pitchReportId;
    }
    public FieldingReportResult(FieldingRow fieldingRow, FieldingDirectionRow subFieldingDirectionRow, object pitchReportId) : base(fieldingRow, subFieldingDirectionRow, pitchReportId)
    {
        MyResultType = MajorRowAndSubRow.SubTotal;
        FieldingRow = fieldingRow;
        FieldingDirectionRow = subFieldingDirectionRow;
        PitchReportId = pitchReportId;
    }
    public FieldingReportResult(FieldingRow fieldingRow, FieldingDirectionRow subFieldingDirectionRow, BIPQuality bIPQuality, object pitchReportId) : base(fieldingRow, 
        subFieldingDirectionRow, bIPQuality, pitchReportId)
    {
        MyResultType = MajorRowAndSubRow.Major_SubSubTotal;
        FieldingRow = fieldingRow;
        FieldingDirectionRow = subFieldingDirectionRow;
        BipQuality = bIPQuality;
        PitchReportId = pitchReportId;
    }
    public FieldingReportResult(FieldingRow fieldingRow, FieldingExtraEffortRow subFieldingExtraEffortRow, object pitchReportId) : base(fieldingRow, subFieldingExtraEffortRow, 
        pitchReportId)
    {
        MyResultType = MajorRowAndSubRow.SubTotal;
        FieldingRow = fieldingRow;
        FieldingExtraEffortRow = subFieldingExtraEffortRow;
        PitchReportId = pitchReportId;
    }
    public FieldingReportResult(FieldingRow fieldingRow, FieldingExtraEffortRow subFieldingExtraEffortRow, BIPQuality bIPQuality, object pitchReportId) : base(fieldingRow, 
        subFieldingExtraEffortRow, bIPQuality, pitchReportId)
    {
        MyResultType = MajorRowAndSubRow.Major_SubSubTotal;
        FieldingRow = fieldingRow;
        FieldingExtraEffortRow = subFieldingExtraEffortRow;
        BipQuality = bIPQuality;
        PitchReportId = pitchReportId;
    }
    /// <summary>
    /// The defaults mark a field as unused: None for the row enums and Empty for quality, because
    /// BIPQuality.None is a real quality value.
    /// </summary>
    public FieldingRow FieldingRow { get; } = FieldingRow.None;
    public FieldingTypeRow FieldingTypeRow { get; } = FieldingTypeRow.None;
    public FieldingDirectionRow FieldingDirectionRow { get; } = FieldingDirectionRow.None;
    public FieldingExtraEffortRow FieldingExtraEffortRow { get; } = FieldingExtraEffortRow.None;
    public BIPQuality BipQuality { get; } = BIPQuality.Empty;
    
    // Columns for each row
    public DataReportValue AllPitches { get; } = new();
    /// <summary>
    /// There is one column group per ball-in-play category, and each group holds the same twelve
    /// outcome counters.
    /// </summary>
    public FieldingReportClass Overall { get; } = new();
    public FieldingReportClass GroundBall { get; } = new();
    public FieldingReportClass LineDrive { get; } = new();
    public FieldingReportClass FlyBall { get; } = new();
    public FieldingReportClass Flare { get; } = new();
    public FieldingReportClass PopUp { get; } = new();
    public FieldingReportClass Bunt { get; } = new();
    public FieldingReportClass Other { get; } = new();

    public DataReportValue this[FieldingReportColumn column] => this.GetByColumn(column);

    /// <summary>
    /// The flattened column order is AllPitches, then the twelve values of each group from Overall
    /// to Other, giving 1 + 8 × 12 = 97 values. The sequence is rebuilt lazily on each read.
    /// </summary>
    public IEnumerable<DataReportValue> AllValues =>
        new[] { AllPitches }
        .Concat(Overall)
        .Concat(GroundBall)
        .Concat(LineDrive)
        .Concat(FlyBall)
        .Concat(Flare)
        .Concat(PopUp)
        .Concat(Bunt)
        .Concat(Other);

    /// <summary>
    /// Builds a row key joined with " # ", checking subrow kinds in the order type, direction,
    /// extra effort, then quality alone. For example, FIELDINGDIRECTION with MovingIn and Soft
    /// gives "FIELDINGDIRECTION # MovingIn # Soft". A result built with only a report id has
    /// FieldingRow None and returns an empty string.
    /// </summary>
    public override string ToString()
    {
        if (FieldingRow == FieldingRow.None)
        {
            return string.Empty;
        }
        if (FieldingTypeRow != FieldingTypeRow.None)
        {
            return BipQuality == BIPQuality.Empty ? $"{FieldingRow} # {FieldingTypeRow}" : $"{FieldingRow} # {FieldingTypeRow} # {BipQuality}";
        }
        if (FieldingDirectionRow != FieldingDirectionRow.None)
        {
            return BipQuality == BIPQuality.Empty ? $"{FieldingRow} # {FieldingDirectionRow}" : $"{FieldingRow} # {FieldingDirectionRow} # {BipQuality}";
        }
        if (FieldingExtraEffortRow != FieldingExtraEffortRow.None)
        {
            return BipQuality == BIPQuality.Empty ? $"{FieldingRow} # {FieldingExtraEffortRow}" : $"{FieldingRow} # {FieldingExtraEffortRow} # {BipQuality}";
        }
        if (BipQuality != BIPQuality.Empty)
        {
            return $"{FieldingRow} # {BipQuality}";
        }
        return $"{FieldingRow}";
    }
}
