using Pelberia.Baseball.Model.DatePanel;
using Pelberia.Baseball.Model.Games;
using static Pelberia.Baseball.Model.DataPanel.BaserunningReportGeneral;
using static Pelberia.Baseball.Model.DataPanel.BuntAttemptsRowGeneral;
using static Pelberia.Baseball.Model.DataPanel.FieldingRowGeneral;
using static Pelberia.Baseball.Model.DataPanel.PitchSummaryReportRow;
using static Pelberia.Baseball.Model.DataPanel.ThrowingRowGeneraL;
using BasicStatsReportRows = Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows;

namespace Pelberia.Baseball.Model.DataPanel;

/// <summary>
/// This is the shared base of every data-panel report row. Each constructor overload fixes which
/// category dimensions the row carries, sets its level in the table through ResultType or
/// MyResultType, and stores the report id.
/// </summary>
public abstract class DataPanelReportResult
{
    /// <summary>
    /// Each throwing, fielding-hit and baserunning dimension starts at None; a constructor
    /// overrides only the dimensions its row belongs to, so None marks a level that does not apply.
    /// </summary>
    public ThrowingRow ThrowingRow { get; } = ThrowingRow.None;
    public ThrowTypeRow ThrowTypeRow { get; } = ThrowTypeRow.None;
    public ThrowPositionRow ThrowPositionRow { get; } = ThrowPositionRow.None;
    public AsCutoffRow AsCutoffRow { get; } = AsCutoffRow.None;
    public AsCutoffYesRow AsCutoffYesRow { get; } = AsCutoffYesRow.None;
    public ThrowAccuracyRow ThrowAccuracyRow { get; } = ThrowAccuracyRow.None;
    public OffTargetRow OffTargetRow { get; } = OffTargetRow.None;
    public BipType BipType { get; } = BipType.None;
    public AllBuntAndFlyBalls AllBuntAndFlyBalls { get; } = AllBuntAndFlyBalls.None;
    public BaserunningReportRow BaserunningReportRow { get; } = BaserunningReportRow.None;
    public BuntAttemptsRow BuntAttemptsRow { get; } = BuntAttemptsRow.None;
    /// <summary>
    /// Constructor for result that covers: Total
    /// </summary>
    protected DataPanelReportResult(object pitchReportId)
    {
        // This is the only constructor that sets both ResultType and MyResultType; the others set
        // one or the other and leave the second at its enum default.
        ResultType = PlayerPitchTypeReportResult.Total;
        PitchReportId = pitchReportId;
        MyResultType = MajorRowAndSubRow.Total;
    }

    /// <summary>
    /// Constructor for result that covers: Player (level 1) x Any PitchType (level 2)
    /// </summary>
    protected DataPanelReportResult(Player player, object pitchReportId)
    {
        ResultType = PlayerPitchTypeReportResult.Player;
        Player = player;
        PitchReportId = pitchReportId;
    }

    /// <summary>
    /// Constructor for result that covers: Any Player (level 1) x PitchType (level 2)
    /// </summary>
    protected DataPanelReportResult(PitchType pitchType, object pitchReportId)
    {
        // The match is on the runtime class name, the most derived type, and it runs inside the
        // base constructor before any subclass constructor body or field initialiser has run.
        switch (this.GetType().Name)
        {
            case "CountReportResult":
                ResultType = PlayerPitchTypeReportResult.PitchType;
                break;
            case "PlateDisciplineReportResult":
            case "BallInPlayReportResult":
                ResultType = PlayerPitchTypeReportResult.Player;
                break;
        }
        // Whatever the switch above picked, this line always sets PitchType, so every subclass
        // built through this constructor ends with ResultType of PitchType, CountReportResult or
        // not.
        ResultType = PlayerPitchTypeReportResult.PitchType;
        PitchType = pitchType;
        PitchReportId = pitchReportId;
    }

    /// <summary>
    /// Constructor for result that covers: Player (level 1) x PitchType (level 2)
    /// </summary>
    protected DataPanelReportResult(Player player, PitchType pitchType, object pitchReportId)
    {
        ResultType = PlayerPitchTypeReportResult.PlayerPitchType;
        Player = player;
        PitchType = pitchType;
        PitchReportId = pitchReportId;
    }

    protected DataPanelReportResult(PickoffAttemptRow pickoffAttemptRow, object pitchReportId)
    {
        // Pitch-delivery and pickoff category rows alone count as Player level, and combining them
        // with a delivery attribute makes them PlayerPitchType.
        ResultType = PlayerPitchTypeReportResult.Player;
        PickoffAttemptRow = pickoffAttemptRow;
        PitchReportId = pitchReportId;
    }

    protected DataPanelReportResult(PitchDeliveryRow pitchDeliveryReport, object pitchReportId)
    {
        ResultType = PlayerPitchTypeReportResult.Player;
        PitchDeliveryRow = pitchDeliveryReport;
        PitchReportId = pitchReportId;
    }

    protected DataPanelReportResult(PitchDelivery pitchDelivery, object pitchReportId)
    {
        // A delivery attribute on its own, such as delivery, mound position, leg kick or arm
        // angle, is treated as PitchType level.
        ResultType = PlayerPitchTypeReportResult.PitchType;
        PitchDelivery = pitchDelivery;
        PitchReportId = pitchReportId;
    }

    protected DataPanelReportResult(MoundPosition moundPosition, object pitchReportId)
    {
        ResultType = PlayerPitchTypeReportResult.PitchType;
        MoundPosition = moundPosition;
        PitchReportId = pitchReportId;
    }

    protected DataPanelReportResult(PitcherLegKick slideStepOrLegKick, object pitchReportId)
    {
        ResultType = PlayerPitchTypeReportResult.PitchType;
        SlideStepOrLegKick = slideStepOrLegKick;
        PitchReportId = pitchReportId;
    }

    protected DataPanelReportResult(ArmReleaseAngle armReleaseAngle, object pitchReportId)
    {
        ResultType = PlayerPitchTypeReportResult.PitchType;
        ArmReleaseAngle = armReleaseAngle;
        PitchReportId = pitchReportId;
    }

    protected DataPanelReportResult(PitchDeliveryRow pitchDeliveryReport, PitchDelivery pitchDelivery, object pitchReportId)
    {
        ResultType = PlayerPitchTypeReportResult.PlayerPitchType;
        PitchDeliveryRow = pitchDeliveryReport;
        PitchDelivery = pitchDelivery;
        PitchReportId = pitchReportId;
    }

    protected DataPanelReportResult(PitchDeliveryRow pitchDeliveryReport, MoundPosition moundPosition, object pitchReportId)
    {
        ResultType = PlayerPitchTypeReportResult.PlayerPitchType;
        PitchDeliveryRow = pitchDeliveryReport;
        MoundPosition = moundPosition;
        PitchReportId = pitchReportId;
    }

    protected DataPanelReportResult(PitchDeliveryRow pitchDeliveryReport, PitcherLegKick slideStepOrLegKick, object pitchReportId)
    {
        ResultType = PlayerPitchTypeReportResult.PlayerPitchType;
        PitchDeliveryRow = pitchDeliveryReport;
        SlideStepOrLegKick = slideStepOrLegKick;
        PitchReportId = pitchReportId;
    }

    protected DataPanelReportResult(PitchDeliveryRow pitchDeliveryReport, ArmReleaseAngle armReleaseAngle, object pitchReportId)
    {
        ResultType = PlayerPitchTypeReportResult.PlayerPitchType;
        PitchDeliveryRow = pitchDeliveryReport;
        ArmReleaseAngle = armReleaseAngle;
        PitchReportId = pitchReportId;
    }

    /// <summary>
    /// Constructor for result that covers: Player (level 1) x HittingApproach BIPTypeQuality Row (level 2)
    /// </summary>
    protected DataPanelReportResult(HittingApproachRow hittingApproachBIPTypeQuality, object pitchReportId)
    {
        // A hitting-approach row or attribute on its own is Player level, and pairing an attribute
        // with a row makes it PlayerPitchType.
        ResultType = PlayerPitchTypeReportResult.Player;
        HittingApproachRow = hittingApproachBIPTypeQuality;
        PitchReportId = pitchReportId;
    }

    /// <summary>
    /// Constructor for result that covers: Player (level 1) x HittingApproach BIPTypeQuality SubQualityRow (level 2)
    /// </summary>
    protected DataPanelReportResult(HittingApproachHands handPosition, object pitchReportId)
    {
        ResultType = PlayerPitchTypeReportResult.Player;
        HandPosition = handPosition;
        PitchReportId = pitchReportId;
    }

    /// <summary>
    /// Constructor for result that covers: Player (level 1) x HittingApproach BIPTypeQuality SubQualityRow (level 2)
    /// </summary>
    protected DataPanelReportResult(HittingApproachStride stride, object pitchReportId)
    {
        ResultType = PlayerPitchTypeReportResult.Player;
        Stride = stride;
        PitchReportId = pitchReportId;
    }

    /// <summary>
    /// Constructor for result that covers: Player (level 1) x HittingApproach BIPTypeQuality SubQualityRow (level 2)
    /// </summary>
    protected DataPanelReportResult(HittingApproachLegKick batterLegKick, object pitchReportId)
    {
        ResultType = PlayerPitchTypeReportResult.Player;
        BatterLegKick = batterLegKick;
        PitchReportId = pitchReportId;
    }

    /// <summary>
    /// Constructor for result that covers: Player (level 1) x HittingApproach BIPTypeQuality SubQualityRow (level 2)
    /// </summary>
    protected DataPanelReportResult(HittingApproachSwingType swingType, object pitchReportId)
    {
        ResultType = PlayerPitchTypeReportResult.Player;
        SwingType = swingType;
        PitchReportId = pitchReportId;
    }

    /// <summary>
    /// Constructor for result that covers: Player (level 1) x HittingApproach Row (level 2) x Hand (level 3)
    /// </summary>
    protected DataPanelReportResult(HittingApproachRow hittingApproachRow, HittingApproachHands handPosition, object pitchReportId)
    {
        ResultType = PlayerPitchTypeReportResult.PlayerPitchType;
        HittingApproachRow = hittingApproachRow;
        HandPosition = handPosition;
        PitchReportId = pitchReportId;
        // HittingApproachRow is overwritten here with Hands, so the hittingApproachRow argument
        // assigned above never survives this constructor.
        HittingApproachRow = HittingApproachRow.Hands;
    }

    /// <summary>
    /// Constructor for result that covers: Player (level 1) x HittingApproach Row (level 2) x Stride (level 3)
    /// </summary>
    protected DataPanelReportResult(HittingApproachRow hittingApproachRow, HittingApproachStride stride, object pitchReportId)
    {
        ResultType = PlayerPitchTypeReportResult.PlayerPitchType;
        HittingApproachRow = hittingApproachRow;
        Stride = stride;
        PitchReportId = pitchReportId;
        // HittingApproachRow is forced to Stride here, and the value assigned from the argument
        // above is discarded.
        HittingApproachRow = HittingApproachRow.Stride;
    }

    /// <summary>
    /// Constructor for result that covers: Player (level 1) x HittingApproach Row (level 2) x Leg Kick (level 3)
    /// </summary>
    protected DataPanelReportResult(HittingApproachRow hittingApproachRow, HittingApproachLegKick batterLegKick, object pitchReportId)
    {
        ResultType = PlayerPitchTypeReportResult.PlayerPitchType;
        HittingApproachRow = hittingApproachRow;
        BatterLegKick = batterLegKick;
        PitchReportId = pitchReportId;
        // HittingApproachRow is forced to LegKick here, and the value assigned from the argument
        // above is discarded.
        HittingApproachRow = HittingApproachRow.LegKick;
    }

    /// <summary>
    /// Constructor for result that covers: Player (level 1) x HittingApproach Row (level 2) x Swing Type (level 3)
    /// </summary>
    protected DataPanelReportResult(HittingApproachRow hittingApproachRow, HittingApproachSwingType swingType, object pitchReportId)
    {
        ResultType = PlayerPitchTypeReportResult.PlayerPitchType;
        HittingApproachRow = hittingApproachRow;
        SwingType = swingType;
        PitchReportId = pitchReportId;
        // HittingApproachRow is forced to SwingType here, and the value assigned from the argument
        // above is discarded.
        HittingApproachRow = HittingApproachRow.SwingType;
    }

    /// <summary>
    /// Constructor for result that covers: Player (level 1) x Any PitchType (level 2)
    /// </summary>
    protected DataPanelReportResult(ReportPitchType pitchType, object pitchReportId)
    {
        // A ReportPitchType alone is Player level, and adding a ZoneAvg makes it PlayerPitchType.
        ResultType = PlayerPitchTypeReportResult.Player;
        ReportPitchType = pitchType;
        PitchReportId = pitchReportId;
    }

    /// <summary>
    /// Only the bunt-attempts-by-outs constructor assigns OutsRow; every other row leaves it at its
    /// enum default.
    /// </summary>
    public OutsRow OutsRow { get; }
    /// <summary>
    /// Constructor for result that covers: Player (level 1) x PitchType (level 2)
    /// </summary>
    protected DataPanelReportResult(ReportPitchType pitchType, ZoneAvg zoneAvg, object pitchReportId)
    {
        ResultType = PlayerPitchTypeReportResult.PlayerPitchType;
        ReportPitchType = pitchType;
        ZoneAvg = zoneAvg;
        PitchReportId = pitchReportId;
    }

    /// <summary>
    /// These are public mutable fields and not get-only properties, so callers can set them after
    /// construction; the two ZoneAvg fields start at None.
    /// </summary>
    public ZoneAvg SelectedZone = ZoneAvg.None;
    public ZoneAvg SelectedAvgSlgBabip = ZoneAvg.None;
    /// <summary>
    /// This flag starts false and no constructor changes it.
    /// </summary>
    public bool IsEmpty = false;

    /// <summary>
    /// The fielding constructors assign nothing, so a fielding row keeps the field defaults: null
    /// PitchReportId, the None values from the initialisers, and the default of every other enum.
    /// </summary>
    protected DataPanelReportResult(FieldingRow fieldingRow, object pitchReportId)
    {
    }

    protected DataPanelReportResult(FieldingRow fieldingRow, BIPQuality bIPQuality, object pitchReportId)
    {

    }

    protected DataPanelReportResult(FieldingRow fieldingRow, FieldingTypeRow subFieldingTypeRow, object pitchReportId)
    {

    }

    protected DataPanelReportResult(FieldingRow fieldingRow, FieldingTypeRow subFieldingTypeRow, BIPQuality bIPQuality, object pitchReportId)
    {

    }

    protected DataPanelReportResult(FieldingRow fieldingRow, FieldingDirectionRow subFieldingDirectionRow, object pitchReportId)
    {

    }

    protected DataPanelReportResult(FieldingRow fieldingRow, FieldingDirectionRow subFieldingDirectionRow, BIPQuality bIPQuality, object pitchReportId)
    {

    }

    protected DataPanelReportResult(FieldingRow fieldingRow, FieldingExtraEffortRow subFieldingExtraEffortRow, object pitchReportId)
    {

    }

    protected DataPanelReportResult(FieldingRow fieldingRow, FieldingExtraEffortRow subFieldingExtraEffortRow, BIPQuality bIPQuality, object pitchReportId)
    {

    }

    /// <summary>
    /// Constructor for result that covers: Player (level 1) x ThrowingRowGeneraL (level 2) x Throw Row (level 3)
    /// </summary>
    protected DataPanelReportResult(ThrowingRow throwingRow, object pitchReportId)
    {
        // The throwing constructors set only MyResultType, so ResultType stays at its default and
        // ToString takes whichever branch that default value matches.
        MyResultType = MajorRowAndSubRow.Total;
        ThrowingRow = throwingRow;
        PitchReportId = pitchReportId;
    }

    /// <summary>
    /// Constructor for result that covers: Player (level 1) x ThrowingRowGeneraL (level 2) x Throw Row (level 3)
    /// </summary>
    protected DataPanelReportResult(ThrowingRow throwingRow, BipType bipType, object pitchReportId)
    {
        // A BipType under a throwing row marks the first nested level below its parent, and adding
        // AllBuntAndFlyBalls marks the second.
        MyResultType = MajorRowAndSubRow.Major_FirstRow;
        ThrowingRow = throwingRow;
        BipType = bipType;
        PitchReportId = pitchReportId;
    }

    /// <summary>
    /// Constructor for result that covers: Player (level 1) x ThrowingRowGeneraL (level 2) x Throw Row (level 3)
    /// </summary>
    protected DataPanelReportResult(ThrowingRow throwingRow, BipType bipType, AllBuntAndFlyBalls allBuntAndFlyBalls, object pitchReportId)
    {
        MyResultType = MajorRowAndSubRow.Major_SecondRow;
        ThrowingRow = throwingRow;
        BipType = bipType;
        AllBuntAndFlyBalls = allBuntAndFlyBalls;
        PitchReportId = pitchReportId;
    }

    /// <summary>
    /// Constructor for result that covers: Player (level 1) x ThrowingRowGeneraL (level 2) x Throw Row (level 3)
    /// </summary>
    protected DataPanelReportResult(ThrowingRow throwingRow, ThrowTypeRow throwTypeRow, object pitchReportId)
    {
        // A second throwing dimension without BipType makes the row a subtotal for that dimension,
        // and the same rule holds for position, cutoff and accuracy.
        MyResultType = MajorRowAndSubRow.SubTotal;
        ThrowingRow = throwingRow;
        ThrowTypeRow = throwTypeRow;
        PitchReportId = pitchReportId;
    }

    /// <summary>
    /// Constructor for result that covers: Player (level 1) x ThrowingRowGeneraL (level 2) x Throw Row (level 3)
    /// </summary>
    protected DataPanelReportResult(ThrowingRow throwingRow, ThrowTypeRow throwTypeRow, BipType bipType, object pitchReportId)
    {
        MyResultType = MajorRowAndSubRow.Major_FirstRow;
        ThrowingRow = throwingRow;
        ThrowTypeRow = throwTypeRow;
        BipType = bipType;
        PitchReportId = pitchReportId;
    }

    /// <summary>
    /// Constructor for result that covers: Player (level 1) x ThrowingRowGeneraL (level 2) x Throw Row (level 3)
    /// </summary>
    protected DataPanelReportResult(ThrowingRow throwingRow, ThrowTypeRow throwTypeRow, BipType bipType, AllBuntAndFlyBalls allBuntAndFlyBalls, object pitchReportId)
    {
        MyResultType = MajorRowAndSubRow.Major_SecondRow;
        ThrowingRow = throwingRow;
        ThrowTypeRow = throwTypeRow;
        BipType = bipType;
        AllBuntAndFlyBalls = allBuntAndFlyBalls;
        PitchReportId = pitchReportId;
    }

    /// <summary>
    /// Constructor for result that covers: Player (level 1) x ThrowingRowGeneraL (level 2) x Throw Row (level 3)
    /// </summary>
    protected DataPanelReportResult(ThrowingRow throwingRow, ThrowPositionRow throwPositionRow, object pitchReportId)
    {
        MyResultType = MajorRowAndSubRow.SubTotal;
        ThrowingRow = throwingRow;
        ThrowPositionRow = throwPositionRow;
        PitchReportId = pitchReportId;
    }

    /// <summary>
    /// Constructor for result that covers: Player (level 1) x ThrowingRowGeneraL (level 2) x Throw Row (level 3)
    /// </summary>
    protected DataPanelReportResult(ThrowingRow throwingRow, ThrowPositionRow throwPositionRow, BipType bipType, object pitchReportId)
    {
        MyResultType = MajorRowAndSubRow.Major_FirstRow;
        ThrowingRow = throwingRow;
        ThrowPositionRow = throwPositionRow;
        BipType = bipType;
        PitchReportId = pitchReportId;
    }

    /// <summary>
    /// Constructor for result that covers: Player (level 1) x ThrowingRowGeneraL (level 2) x Throw Row (level 3)
    /// </summary>
    protected DataPanelReportResult(ThrowingRow throwingRow, ThrowPositionRow throwPositionRow, BipType bipType, AllBuntAndFlyBalls allBuntAndFlyBalls, object pitchReportId)
    {
        MyResultType = MajorRowAndSubRow.Major_SecondRow;
        ThrowingRow = throwingRow;
        ThrowPositionRow = throwPositionRow;
        BipType = bipType;
        AllBuntAndFlyBalls = allBuntAndFlyBalls;
        PitchReportId = pitchReportId;
    }

    /// <summary>
    /// Constructor for result that covers: Player (level 1) x ThrowingRowGeneraL (level 2) x Throw Row (level 3)
    /// </summary>
    protected DataPanelReportResult(ThrowingRow throwingRow, AsCutoffRow asCutoffRow, object pitchReportId)
    {
        MyResultType = MajorRowAndSubRow.SubTotal;
        ThrowingRow = throwingRow;
        AsCutoffRow = asCutoffRow;
        PitchReportId = pitchReportId;
    }

    /// <summary>
    /// Constructor for result that covers: Player (level 1) x ThrowingRowGeneraL (level 2) x Throw Row (level 3)
    /// </summary>
    protected DataPanelReportResult(ThrowingRow throwingRow, AsCutoffRow asCutoffRow, AsCutoffYesRow asCutoffYesRow, object pitchReportId)
    {
        // A third dimension, such as cutoff-yes or off-target, marks a sub-subtotal, and BipType
        // and AllBuntAndFlyBalls add the nested levels under it in the same way as above.
        MyResultType = MajorRowAndSubRow.Major_SubSubTotal;
        ThrowingRow = throwingRow;
        AsCutoffRow = asCutoffRow;
        AsCutoffYesRow = asCutoffYesRow;
        PitchReportId = pitchReportId;
    }

    /// <summary>
    /// Constructor for result that covers: Player (level 1) x ThrowingRowGeneraL (level 2) x Throw Row (level 3)
    /// </summary>
    protected DataPanelReportResult(ThrowingRow throwingRow, AsCutoffRow asCutoffRow, AsCutoffYesRow asCutoffYesRow, BipType bipType, object pitchReportId)
    {
        MyResultType = MajorRowAndSubRow.Major_FirstRow;
        ThrowingRow = throwingRow;
        AsCutoffRow = asCutoffRow;
        AsCutoffYesRow = asCutoffYesRow;
        BipType = bipType;
        PitchReportId = pitchReportId;
    }

    /// <summary>
    /// Constructor for result that covers: Player (level 1) x ThrowingRowGeneraL (level 2) x Throw Row (level 3)
    /// </summary>
    protected DataPanelReportResult(ThrowingRow throwingRow, AsCutoffRow asCutoffRow, AsCutoffYesRow asCutoffYesRow, BipType bipType, AllBuntAndFlyBalls allBuntAndFlyBalls, object pitchReportId)
    {
        MyResultType = MajorRowAndSubRow.Major_SecondRow;
        ThrowingRow = throwingRow;
        AsCutoffRow = asCutoffRow;
        AsCutoffYesRow = asCutoffYesRow;
        BipType = bipType;
        AllBuntAndFlyBalls = allBuntAndFlyBalls;
        PitchReportId = pitchReportId;
    }

    /// <summary>
    /// Constructor for result that covers: Player (level 1) x ThrowingRowGeneraL (level 2) x Throw Row (level 3)
    /// </summary>
    protected DataPanelReportResult(ThrowingRow throwingRow, ThrowAccuracyRow throwAccuracyRow, object pitchReportId)
    {
        MyResultType = MajorRowAndSubRow.SubTotal;
        ThrowingRow = throwingRow;
        ThrowAccuracyRow = throwAccuracyRow;
        PitchReportId = pitchReportId;
    }

    /// <summary>
    /// Constructor for result that covers: Player (level 1) x ThrowingRowGeneraL (level 2) x Throw Row (level 3)
    /// </summary>
    protected DataPanelReportResult(ThrowingRow throwingRow, ThrowAccuracyRow throwAccuracyRow, BipType bipType, object pitchReportId)
    {
        MyResultType = MajorRowAndSubRow.Major_FirstRow;
        ThrowingRow = throwingRow;
        ThrowAccuracyRow = throwAccuracyRow;
        BipType = bipType;
        PitchReportId = pitchReportId;
    }

    /// <summary>
    /// Constructor for result that covers: Player (level 1) x ThrowingRowGeneraL (level 2) x Throw Row (level 3)
    /// </summary>
    protected DataPanelReportResult(ThrowingRow throwingRow, ThrowAccuracyRow throwAccuracyRow, BipType bipType, AllBuntAndFlyBalls allBuntAndFlyBalls, object pitchReportId)
    {
        MyResultType = MajorRowAndSubRow.Major_SecondRow;
        ThrowingRow = throwingRow;
        ThrowAccuracyRow = throwAccuracyRow;
        BipType = bipType;
        AllBuntAndFlyBalls = allBuntAndFlyBalls;
        PitchReportId = pitchReportId;
    }

    /// <summary>
    /// Constructor for result that covers: Player (level 1) x ThrowingRowGeneraL (level 2) x Throw Row (level 3)
    /// </summary>
    protected DataPanelReportResult(ThrowingRow throwingRow, ThrowAccuracyRow throwAccuracyRow, OffTargetRow offTargetRow, object pitchReportId)
    {
        MyResultType = MajorRowAndSubRow.Major_SubSubTotal;
        ThrowingRow = throwingRow;
        ThrowAccuracyRow = throwAccuracyRow;
        OffTargetRow = offTargetRow;
        PitchReportId = pitchReportId;
    }

    /// <summary>
    /// Constructor for result that covers: Player (level 1) x ThrowingRowGeneraL (level 2) x Throw Row (level 3)
    /// </summary>
    protected DataPanelReportResult(ThrowingRow throwingRow, ThrowAccuracyRow throwAccuracyRow, OffTargetRow offTargetRow, BipType bipType, object pitchReportId)
    {
        MyResultType = MajorRowAndSubRow.Major_FirstRow;
        ThrowingRow = throwingRow;
        ThrowAccuracyRow = throwAccuracyRow;
        OffTargetRow = offTargetRow;
        BipType = bipType;
        PitchReportId = pitchReportId;
    }

    /// <summary>
    /// Constructor for result that covers: Player (level 1) x ThrowingRowGeneraL (level 2) x Throw Row (level 3)
    /// </summary>
    protected DataPanelReportResult(ThrowingRow throwingRow, ThrowAccuracyRow throwAccuracyRow, OffTargetRow offTargetRow, BipType bipType, AllBuntAndFlyBalls allBuntAndFlyBalls, object pitchReportId)
    {
        MyResultType = MajorRowAndSubRow.Major_SecondRow;
        ThrowingRow = throwingRow;
        ThrowAccuracyRow = throwAccuracyRow;
        OffTargetRow = offTargetRow;
        BipType = bipType;
        AllBuntAndFlyBalls = allBuntAndFlyBalls;
        PitchReportId = pitchReportId;
    }

    /// <summary>
    /// Constructor for result that covers: Any Player (level 1) x BaserunningReportRow (level 2)
    /// </summary>
    protected DataPanelReportResult(BaserunningReportRow baserunningReportRow, object pitchReportId)
    {
        ResultType = PlayerPitchTypeReportResult.Player;
        BaserunningReportRow = baserunningReportRow;
        PitchReportId = pitchReportId;
    }

    /// <summary>
    /// Constructor for result that covers: Any Player (level 1) x BuntAttempts Row (level 2)
    /// </summary>
    protected DataPanelReportResult(BuntAttemptsRow buntAttemptsRow, object pitchReportId)
    {
        ResultType = PlayerPitchTypeReportResult.Player;
        BuntAttemptsRow = buntAttemptsRow;
        PitchReportId = pitchReportId;
    }

    /// <summary>
    /// Constructor for result that covers: Player (level 1) x POcolOutcomes OutsRow (level 2)
    /// </summary>
    protected DataPanelReportResult(BuntAttemptsRow buntAttemptsRow, OutsRow outsRow, object pitchReportId)
    {
        // The bunt-by-outs row is the two-level PlayerPitchType form, even though it sets neither
        // Player nor PitchType.
        ResultType = PlayerPitchTypeReportResult.PlayerPitchType;
        BuntAttemptsRow = buntAttemptsRow;
        OutsRow = outsRow;
        PitchReportId = pitchReportId;
    }


    public BasicStatsReportRows.DistributionTable DistributionTable { get; }

    /// <summary>
    /// Constructor for result that covers: Player (level 1) x BasicStatsReportRows PitchType (level 2)
    /// </summary>
    protected DataPanelReportResult(BasicStatsReportRows.DistributionTable distributionTable, object pitchReportId)
    {
        // All basic-stats rows report PlayerPitchType and carry the DistributionTable, but none of
        // them sets Player or PitchType, so ToString prints both as empty.
        ResultType = PlayerPitchTypeReportResult.PlayerPitchType;
        DistributionTable = distributionTable;
        PitchReportId = pitchReportId;
    }

    /// <summary>
    /// Constructor for result that covers: Player (level 1) x BasicStatsReportRows PitchType (level 2)
    /// </summary>
    protected DataPanelReportResult(BasicStatsReportRows.PitchTypeBS pitchType, BasicStatsReportRows.DistributionTable distributionTable, object pitchReportId)
    {
        ResultType = PlayerPitchTypeReportResult.PlayerPitchType;
        BasicStatsReportRowsPitchType = pitchType;
        DistributionTable = distributionTable;
        PitchReportId = pitchReportId;
    }

    /// <summary>
    /// Constructor for result that covers: Player (level 1) x BasicStatsReportRows PitchResult (level 2)
    /// </summary>
    protected DataPanelReportResult(BasicStatsReportRows.PitchResult pitchResult, BasicStatsReportRows.DistributionTable distributionTable, object pitchReportId)
    {
        ResultType = PlayerPitchTypeReportResult.PlayerPitchType;
        BasicStatsReportRowsPitchResult = pitchResult;
        DistributionTable = distributionTable;
        PitchReportId = pitchReportId;
    }

    protected DataPanelReportResult(BasicStatsReportRows.BipType bipType, BasicStatsReportRows.DistributionTable distributionTable, object pitchReportId)
    {
        ResultType = PlayerPitchTypeReportResult.PlayerPitchType;
        BasicStatsReportRowsBipType = bipType;
        DistributionTable = distributionTable;
        PitchReportId = pitchReportId;
    }

    protected DataPanelReportResult(BasicStatsReportRows.BuntBipType buntBipType, BasicStatsReportRows.DistributionTable distributionTable, object pitchReportId)
    {
        ResultType = PlayerPitchTypeReportResult.PlayerPitchType;
        BasicStatsReportRowsBuntBipType = buntBipType;
        DistributionTable = distributionTable;
        PitchReportId = pitchReportId;
    }

    protected DataPanelReportResult(BasicStatsReportRows.BipResult bipResult, BasicStatsReportRows.DistributionTable distributionTable, object pitchReportId)
    {
        ResultType = PlayerPitchTypeReportResult.PlayerPitchType;
        BasicStatsReportRowsBipResult = bipResult;
        DistributionTable = distributionTable;
        PitchReportId = pitchReportId;
    }

    protected DataPanelReportResult(BasicStatsReportRows.NonBipResult nonbipResult, BasicStatsReportRows.DistributionTable distributionTable, object pitchReportId)
    {
        ResultType = PlayerPitchTypeReportResult.PlayerPitchType;
        BasicStatsReportRowsNonBipResult = nonbipResult;
        DistributionTable = distributionTable;
        PitchReportId = pitchReportId;
    }

    public BasicStatsReportRows.PitchTypeBS BasicStatsReportRowsPitchType { get; }
    public BasicStatsReportRows.PitchResult BasicStatsReportRowsPitchResult { get; }
    public BasicStatsReportRows.BipType BasicStatsReportRowsBipType { get; }
    public BasicStatsReportRows.BuntBipType BasicStatsReportRowsBuntBipType { get; }
    public BasicStatsReportRows.BipResult BasicStatsReportRowsBipResult { get; }
    public BasicStatsReportRows.NonBipResult BasicStatsReportRowsNonBipResult { get; }


    /// <summary>
    /// This is nullable because no other constructor sets it; only the three pitch-summary
    /// constructors below assign OverallAndHand.
    /// </summary>
    public OverallAndHand? OverallAndHand { get; }

    /// <summary>
    /// Constructor for result that covers: Total
    /// </summary>
    protected DataPanelReportResult(OverallAndHand overallAndHand, object pitchReportId)
    {
        // The pitch-summary rows follow the same nesting as the throwing rows: Total, then
        // Major_FirstRow for PitchType, then Major_SecondRow for PitchType plus PitchResult.
        MyResultType = MajorRowAndSubRow.Total;
        OverallAndHand = overallAndHand;
        PitchReportId = pitchReportId;
    }

    /// <summary>
    /// Constructor for result that covers: PitchType
    /// </summary>
    protected DataPanelReportResult(OverallAndHand overallAndHand, PitchType pitchType, object pitchReportId)
    {
        MyResultType = MajorRowAndSubRow.Major_FirstRow;
        OverallAndHand = overallAndHand;
        PitchType = pitchType;
        PitchReportId = pitchReportId;
    }

    public PitchSummaryReportRow.PitchResult PitchResult { get; }

    /// <summary>
    /// Constructor for result that covers: PitchType x PitchResult
    /// </summary>
    protected DataPanelReportResult(OverallAndHand overallAndHand, PitchType pitchType, PitchSummaryReportRow.PitchResult pitchResult, object pitchReportId)
    {
        MyResultType = MajorRowAndSubRow.Major_SecondRow;
        OverallAndHand = overallAndHand;
        PitchType = pitchType;
        PitchResult = pitchResult;
        PitchReportId = pitchReportId;
    }

    public PlayerPitchTypeReportResult ResultType { get; }
    /// <summary>
    /// This has a public setter, unlike ResultType, so callers can re-level a row after it is
    /// built.
    /// </summary>
    public MajorRowAndSubRow MyResultType { get; set; }
    public Player Player { get; }
    public PitchType PitchType { get; }

    /// <summary>
    /// This stays settable because the fielding constructors never assign it.
    /// </summary>
    public object PitchReportId { get; set; }

    public ZoneAvg ZoneAvg { get; }

    public ReportPitchType ReportPitchType { get; }

    /// <summary>
    /// This value is a display weight string, and only the listed top-level baserunning categories
    /// are bold; every other value, None included, gives Normal.
    /// </summary>
    public string RowBoldOrNormal
    {
        get
        {
            switch (this.BaserunningReportRow)
            {
                case BaserunningReportRow.OVERALL:
                case BaserunningReportRow.BASE:
                case BaserunningReportRow.OUTS:
                case BaserunningReportRow.STEALTYPE:
                case BaserunningReportRow.FIRSTBASEMANHOLDINGRUNNER:
                case BaserunningReportRow.THROWACCURACY:
                case BaserunningReportRow.THROWRECEPTION:
                case BaserunningReportRow.TAGATTEMPT:
                case BaserunningReportRow.SLIDING:
                    return "Bold";

                default:
                    return "Normal";
            }
        }
    }

    public PickoffAttemptRow PickoffAttemptRow { get; }
    public PitchDeliveryRow PitchDeliveryRow { get; }
    public PitchDelivery PitchDelivery { get; }
    public MoundPosition MoundPosition { get; }
    public PitcherLegKick SlideStepOrLegKick { get; }
    public ArmReleaseAngle ArmReleaseAngle { get; }

    public HittingApproachRow HittingApproachRow { get; }
    public HittingApproachHands HandPosition { get; }
    public HittingApproachStride Stride { get; }
    public HittingApproachLegKick BatterLegKick { get; }
    public HittingApproachSwingType SwingType { get; }

    /// <summary>
    /// Only the overall and per-base pickoff attempt rows are bold; any other value gives Normal.
    /// </summary>
    public string PickoffRowBoldOrNormal
    {
        get
        {
            switch (this.PickoffAttemptRow)
            {
                case PickoffAttemptRow.OverallPOA:
                case PickoffAttemptRow.POAFirstBase:
                case PickoffAttemptRow.POASecondBase:
                case PickoffAttemptRow.POAThirdBase:
                    return "Bold";

                default:
                    return "Normal";
            }
        }
    }

    /// <summary>
    /// Player and PitchType are null unless the row's constructor set them, and interpolation
    /// writes a null as empty text, for example "Player -&gt;  # All". Any value outside the four
    /// cases falls back to the type name.
    /// </summary>
    public override string ToString()
    {
        switch (ResultType)
        {
            case PlayerPitchTypeReportResult.Total:
                return $"{ResultType} -> All";

            case PlayerPitchTypeReportResult.Player:
                return $"{ResultType} -> {Player} # All";

            case PlayerPitchTypeReportResult.PitchType:
                return $"{ResultType} -> All # {PitchType}";

            case PlayerPitchTypeReportResult.PlayerPitchType:
                return $"{ResultType} -> {Player} # {PitchType}";

            default:
                return base.ToString();
        }
    }
}
