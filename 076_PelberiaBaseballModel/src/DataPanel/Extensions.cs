/*
 * Looks up one value of a built report result by a column enum, with one GetByColumn overload per
 * report kind, and narrows a combined bunt/fly-ball enum to either of its two single-kind enums.
 * Each overload is a switch expression: the caller passes a finished result and a column, the
 * matching arm reads one DataReportValue property, and any column without an arm throws
 * NotSupportedException with that column. A column's value is either a direct property of the
 * result or a field of a named group on it, such as Overall or Counts. The class holds no state,
 * so calls may come in any order once the result exists.
 */
using System;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.DataPanel;

/// <summary>
/// Static extension methods with no fields and no shared state. The compiler picks the GetByColumn
/// overload from the result's type, and each overload takes only its own column enum, so pairing a
/// result with another report's column does not compile. In every overload only the selected switch
/// arm runs. A nested group is therefore read only when one of its own columns is asked for. An
/// unmatched column throws before the result is touched. When a matched arm runs on a null result,
/// the error comes from the property read, not from a check here.
/// </summary>
public static class Extensions
{
    /// <summary>
    /// The count columns read from three nested groups: LeadOptions, Strikes and Counts. All three
    /// must be populated before any non-Total column is requested.
    /// </summary>
    public static DataReportValue GetByColumn(this CountReportResult result, CountReportColumn column) =>
        column switch
        {
            CountReportColumn.Total => result.Total,
            CountReportColumn.HitterAhead => result.LeadOptions.HitterAhead,
            CountReportColumn.PitcherAhead => result.LeadOptions.PitcherAhead,
            CountReportColumn.Even => result.LeadOptions.Even,
            CountReportColumn.Strikes0 => result.Strikes.Strikes0,
            CountReportColumn.Strikes1 => result.Strikes.Strikes1,
            CountReportColumn.Strikes2 => result.Strikes.Strikes2,
            CountReportColumn.Count00 => result.Counts.Count00,
            CountReportColumn.Count01 => result.Counts.Count01,
            CountReportColumn.Count02 => result.Counts.Count02,
            CountReportColumn.Count10 => result.Counts.Count10,
            CountReportColumn.Count11 => result.Counts.Count11,
            CountReportColumn.Count12 => result.Counts.Count12,
            CountReportColumn.Count20 => result.Counts.Count20,
            CountReportColumn.Count21 => result.Counts.Count21,
            CountReportColumn.Count22 => result.Counts.Count22,
            CountReportColumn.Count30 => result.Counts.Count30,
            CountReportColumn.Count31 => result.Counts.Count31,
            CountReportColumn.Count32 => result.Counts.Count32,
            _ => throw new NotSupportedException<CountReportColumn>(column)
        };

    /// <summary>
    /// Every arm reads a direct property of the result; there is no nested group and no Total
    /// column, so TotalPitches is the overall figure for this report. Most column names match the
    /// property name exactly; AB is read from result.AB. The names hold fixed categories such as
    /// BIPSafe and BIPOut alongside rates such as AVG and OPS. Only the property values come back,
    /// and nothing is summed or computed here, so a derived column such as OPS is only as current
    /// as the result that holds it. Any column without an arm, including an out-of-range cast,
    /// throws.
    /// </summary>
    public static DataReportValue GetByColumn(this PlateAppearanceReportResult result, PlateAppearanceReportColumn column) =>
        column switch
        {
            PlateAppearanceReportColumn.TotalPitches => result.TotalPitches,
            PlateAppearanceReportColumn.PlateAppearance => result.PlateAppearance,
            PlateAppearanceReportColumn.BattersFaced => result.BattersFaced,
            PlateAppearanceReportColumn.BIP => result.BIP,
            PlateAppearanceReportColumn.NonBIP => result.NonBIP,
            PlateAppearanceReportColumn.BIPSafeTotal => result.BIPSafeTotal,
            PlateAppearanceReportColumn.BIPSafeHits => result.BIPSafeHits,
            PlateAppearanceReportColumn.BIPSafeFirstB => result.BIPSafeFirstB,
            PlateAppearanceReportColumn.BIPSafeSecondB => result.BIPSafeSecondB,
            PlateAppearanceReportColumn.BIPSafeThirdB => result.BIPSafeThirdB,
            PlateAppearanceReportColumn.BIPSafeHR => result.BIPSafeHR,
            PlateAppearanceReportColumn.BIPSafeROE => result.BIPSafeROE,
            PlateAppearanceReportColumn.BIPSafeFCSafe => result.BIPSafeFCSafe,
            PlateAppearanceReportColumn.BIPSafeOther => result.BIPSafeOther,
            PlateAppearanceReportColumn.BIPOutTotal => result.BIPOutTotal,
            PlateAppearanceReportColumn.BIPOutOut => result.BIPOutOut,
            PlateAppearanceReportColumn.BIPOutFCout => result.BIPOutFCout,
            PlateAppearanceReportColumn.BIPOutSac => result.BIPOutSac,
            PlateAppearanceReportColumn.BIPOutSF => result.BIPOutSF,
            PlateAppearanceReportColumn.BIPOutOther => result.BIPOutOther,
            PlateAppearanceReportColumn.NonBIPSafeTotal => result.NonBIPSafeTotal,
            PlateAppearanceReportColumn.NonBIPSafeBB => result.NonBIPSafeBB,
            PlateAppearanceReportColumn.NonBIPSafeHBP => result.NonBIPSafeHBP,
            PlateAppearanceReportColumn.NonBIPSafeOther => result.NonBIPSafeOther,
            PlateAppearanceReportColumn.NonBIPOutTotal => result.NonBIPOutTotal,
            PlateAppearanceReportColumn.NonBIPOutSO => result.NonBIPOutSO,
            PlateAppearanceReportColumn.NonBIPOutOther => result.NonBIPOutOther,
            PlateAppearanceReportColumn.AB => result.AB,
            PlateAppearanceReportColumn.G => result.G,
            PlateAppearanceReportColumn.RBI => result.RBI,
            PlateAppearanceReportColumn.R => result.R,
            PlateAppearanceReportColumn.IBB => result.IBB,
            PlateAppearanceReportColumn.K => result.K,
            PlateAppearanceReportColumn.SH => result.SH,
            PlateAppearanceReportColumn.AVG => result.AVG,
            PlateAppearanceReportColumn.OBP => result.OBP,
            PlateAppearanceReportColumn.SLG => result.SLG,
            PlateAppearanceReportColumn.OPS => result.OPS,
            PlateAppearanceReportColumn.Chase => result.Chase,
            PlateAppearanceReportColumn.Contact => result.Contact,
            PlateAppearanceReportColumn.Error => result.Error,
            PlateAppearanceReportColumn.FieldersChoice => result.FieldersChoice,
            PlateAppearanceReportColumn.FlyOut => result.FlyOut,
            PlateAppearanceReportColumn.Fouls => result.Fouls,
            PlateAppearanceReportColumn.GroundOut => result.GroundOut,
            PlateAppearanceReportColumn.LineOut => result.LineOut,
            PlateAppearanceReportColumn.Miss => result.Miss,
            PlateAppearanceReportColumn.PopOut => result.PopOut,
            PlateAppearanceReportColumn.Swing => result.Swing,
            PlateAppearanceReportColumn.SwingAndMiss => result.SwingAndMiss,
            _ => throw new NotSupportedException<PlateAppearanceReportColumn>(column)
        };

    /// <summary>
    /// The Total column reads result.AllPitches, not a property named Total, so the overall figure
    /// keeps a different name on the result. Every other arm reads a direct property whose name
    /// matches the column, from OnBasePercentage down to DoublePlay. No arm groups values, and none
    /// computes a rate from counts: BattingAverage and SluggingAverage are taken as stored. Adding
    /// a column to AveragesReportColumn needs a matching arm here; without one, asking for that
    /// column ends in the default arm's NotSupportedException.
    /// </summary>
    public static DataReportValue GetByColumn(this AveragesReportResult result, AveragesReportColumn column) =>
        column switch
        {
            AveragesReportColumn.Total => result.AllPitches,
            AveragesReportColumn.OnBasePercentage => result.OnBasePercentage,
            AveragesReportColumn.OPS => result.OPS,
            AveragesReportColumn.Walks => result.Walks,
            AveragesReportColumn.HBP => result.HBP,
            AveragesReportColumn.Sacrifice => result.Sacrifice,
            AveragesReportColumn.AtBat => result.AtBat,
            AveragesReportColumn.BattingAverage => result.BattingAverage,
            AveragesReportColumn.StrikeOuts => result.StrikeOuts,
            AveragesReportColumn.Hits => result.Hits,
            AveragesReportColumn.FirstBase => result.FirstBase,
            AveragesReportColumn.SecondBase => result.SecondBase,
            AveragesReportColumn.ThirdBase => result.ThirdBase,
            AveragesReportColumn.HomeRun => result.HomeRun,
            AveragesReportColumn.SluggingAverage => result.SluggingAverage,
            AveragesReportColumn.RBI => result.RBI,
            AveragesReportColumn.DoublePlay => result.DoublePlay,
            _ => throw new NotSupportedException<AveragesReportColumn>(column)
        };

    /// <summary>
    /// Columns come from four places: Total, FPS and AllPitches are direct properties, while the
    /// rest read from the Lead, Strikes, Outs and Counts groups. Total and AllPitches are separate
    /// columns that read separate properties. The one-out column is named Out1 and reads Outs.Out1,
    /// beside Outs0 and Outs2. Count columns follow balls then strikes in the name, so Count21
    /// reads Counts.Count21 and Count02 reads Counts.Count02. Because only the chosen arm runs,
    /// asking for Total never reads Lead, Strikes, Outs or Counts.
    /// </summary>
    public static DataReportValue GetByColumn(this PickoffAttemptReportResult result, PickoffAttemptReportColumn column) =>
        column switch
        {
            PickoffAttemptReportColumn.Total => result.Total,
            PickoffAttemptReportColumn.PitcherAhead => result.Lead.PitcherAhead,
            PickoffAttemptReportColumn.HitterAhead => result.Lead.HitterAhead,
            PickoffAttemptReportColumn.HittersCount => result.Lead.HittersCount,
            PickoffAttemptReportColumn.Even => result.Lead.Even,
            PickoffAttemptReportColumn.Strikes2 => result.Strikes.Strikes2,
            PickoffAttemptReportColumn.Strikes2Excluding32 => result.Strikes.Strikes2Excluding32,
            PickoffAttemptReportColumn.FPS => result.FPS,
            PickoffAttemptReportColumn.AllPitches => result.AllPitches,
            PickoffAttemptReportColumn.Outs0 => result.Outs.Outs0,
            PickoffAttemptReportColumn.Out1 => result.Outs.Out1,
            PickoffAttemptReportColumn.Outs2 => result.Outs.Outs2,
            PickoffAttemptReportColumn.Count00 => result.Counts.Count00,
            PickoffAttemptReportColumn.Count01 => result.Counts.Count01,
            PickoffAttemptReportColumn.Count02 => result.Counts.Count02,
            PickoffAttemptReportColumn.Count10 => result.Counts.Count10,
            PickoffAttemptReportColumn.Count11 => result.Counts.Count11,
            PickoffAttemptReportColumn.Count12 => result.Counts.Count12,
            PickoffAttemptReportColumn.Count20 => result.Counts.Count20,
            PickoffAttemptReportColumn.Count21 => result.Counts.Count21,
            PickoffAttemptReportColumn.Count22 => result.Counts.Count22,
            PickoffAttemptReportColumn.Count30 => result.Counts.Count30,
            PickoffAttemptReportColumn.Count31 => result.Counts.Count31,
            PickoffAttemptReportColumn.Count32 => result.Counts.Count32,
            _ => throw new NotSupportedException<PickoffAttemptReportColumn>(column)
        };

    /// <summary>
    /// Total reads the direct property AllPitches, while OverallAllPitches reads
    /// Overall.AllPitches, so the two columns can hold different values. The other columns all
    /// follow one rule: the column name is a group name followed by a pitch class. The group comes
    /// first (Overall, TakeBall, TakeStrike, Swing, SwingMiss, Foul, BIP, GroundBall, LineDrive,
    /// FlyBall, Flare, PopUp, Bunts, Other), then the class (AllPitches, Fastballs, BreakingBalls,
    /// OffSpeed, Other). For example, SwingMissOffSpeed reads result.SwingMiss.OffSpeed, and
    /// OtherOther reads result.Other.Other. A new group or pitch class needs arms added for each of
    /// its pairings.
    /// </summary>
    public static DataReportValue GetByColumn(this PitchReportResult result, PitchReportColumn column) =>
        column switch
        {
            PitchReportColumn.Total => result.AllPitches,
            PitchReportColumn.OverallAllPitches => result.Overall.AllPitches,
            PitchReportColumn.OverallFastballs => result.Overall.Fastballs,
            PitchReportColumn.OverallBreakingBalls => result.Overall.BreakingBalls,
            PitchReportColumn.OverallOffSpeed => result.Overall.OffSpeed,
            PitchReportColumn.OverallOther => result.Overall.Other,
            PitchReportColumn.TakeBallAllPitches => result.TakeBall.AllPitches,
            PitchReportColumn.TakeBallFastballs => result.TakeBall.Fastballs,
            PitchReportColumn.TakeBallBreakingBalls => result.TakeBall.BreakingBalls,
            PitchReportColumn.TakeBallOffSpeed => result.TakeBall.OffSpeed,
            PitchReportColumn.TakeBallOther => result.TakeBall.Other,
            PitchReportColumn.TakeStrikeAllPitches => result.TakeStrike.AllPitches,
            PitchReportColumn.TakeStrikeFastballs => result.TakeStrike.Fastballs,
            PitchReportColumn.TakeStrikeBreakingBalls => result.TakeStrike.BreakingBalls,
            PitchReportColumn.TakeStrikeOffSpeed => result.TakeStrike.OffSpeed,
            PitchReportColumn.TakeStrikeOther => result.TakeStrike.Other,
            PitchReportColumn.SwingAllPitches => result.Swing.AllPitches,
            PitchReportColumn.SwingFastballs => result.Swing.Fastballs,
            PitchReportColumn.SwingBreakingBalls => result.Swing.BreakingBalls,
            PitchReportColumn.SwingOffSpeed => result.Swing.OffSpeed,
            PitchReportColumn.SwingOther => result.Swing.Other,
            PitchReportColumn.SwingMissAllPitches => result.SwingMiss.AllPitches,
            PitchReportColumn.SwingMissFastballs => result.SwingMiss.Fastballs,
            PitchReportColumn.SwingMissBreakingBalls => result.SwingMiss.BreakingBalls,
            PitchReportColumn.SwingMissOffSpeed => result.SwingMiss.OffSpeed,
            PitchReportColumn.SwingMissOther => result.SwingMiss.Other,
            PitchReportColumn.FoulAllPitches => result.Foul.AllPitches,
            PitchReportColumn.FoulFastballs => result.Foul.Fastballs,
            PitchReportColumn.FoulBreakingBalls => result.Foul.BreakingBalls,
            PitchReportColumn.FoulOffSpeed => result.Foul.OffSpeed,
            PitchReportColumn.FoulOther => result.Foul.Other,
            PitchReportColumn.BIPAllPitches => result.BIP.AllPitches,
            PitchReportColumn.BIPFastballs => result.BIP.Fastballs,
            PitchReportColumn.BIPBreakingBalls => result.BIP.BreakingBalls,
            PitchReportColumn.BIPOffSpeed => result.BIP.OffSpeed,
            PitchReportColumn.BIPOther => result.BIP.Other,
            PitchReportColumn.GroundBallAllPitches => result.GroundBall.AllPitches,
            PitchReportColumn.GroundBallFastballs => result.GroundBall.Fastballs,
            PitchReportColumn.GroundBallBreakingBalls => result.GroundBall.BreakingBalls,
            PitchReportColumn.GroundBallOffSpeed => result.GroundBall.OffSpeed,
            PitchReportColumn.GroundBallOther => result.GroundBall.Other,
            PitchReportColumn.LineDriveAllPitches => result.LineDrive.AllPitches,
            PitchReportColumn.LineDriveFastballs => result.LineDrive.Fastballs,
            PitchReportColumn.LineDriveBreakingBalls => result.LineDrive.BreakingBalls,
            PitchReportColumn.LineDriveOffSpeed => result.LineDrive.OffSpeed,
            PitchReportColumn.LineDriveOther => result.LineDrive.Other,
            PitchReportColumn.FlyBallAllPitches => result.FlyBall.AllPitches,
            PitchReportColumn.FlyBallFastballs => result.FlyBall.Fastballs,
            PitchReportColumn.FlyBallBreakingBalls => result.FlyBall.BreakingBalls,
            PitchReportColumn.FlyBallOffSpeed => result.FlyBall.OffSpeed,
            PitchReportColumn.FlyBallOther => result.FlyBall.Other,
            PitchReportColumn.FlareAllPitches => result.Flare.AllPitches,
            PitchReportColumn.FlareFastballs => result.Flare.Fastballs,
            PitchReportColumn.FlareBreakingBalls => result.Flare.BreakingBalls,
            PitchReportColumn.FlareOffSpeed => result.Flare.OffSpeed,
            PitchReportColumn.FlareOther => result.Flare.Other,
            PitchReportColumn.PopUpAllPitches => result.PopUp.AllPitches,
            PitchReportColumn.PopUpFastballs => result.PopUp.Fastballs,
            PitchReportColumn.PopUpBreakingBalls => result.PopUp.BreakingBalls,
            PitchReportColumn.PopUpOffSpeed => result.PopUp.OffSpeed,
            PitchReportColumn.PopUpOther => result.PopUp.Other,
            PitchReportColumn.BuntsAllPitches => result.Bunts.AllPitches,
            PitchReportColumn.BuntsFastballs => result.Bunts.Fastballs,
            PitchReportColumn.BuntsBreakingBalls => result.Bunts.BreakingBalls,
            PitchReportColumn.BuntsOffSpeed => result.Bunts.OffSpeed,
            PitchReportColumn.BuntsOther => result.Bunts.Other,
            PitchReportColumn.OtherAllPitches => result.Other.AllPitches,
            PitchReportColumn.OtherFastballs => result.Other.Fastballs,
            PitchReportColumn.OtherBreakingBalls => result.Other.BreakingBalls,
            PitchReportColumn.OtherOffSpeed => result.Other.OffSpeed,
            PitchReportColumn.OtherOther => result.Other.Other,
            _ => throw new NotSupportedException<PitchReportColumn>(column)
        };

    /// <summary>
    /// Total reads the direct property AllHitting, a third name for the overall figure beside Total
    /// and AllPitches in other overloads. The rest combine a ball-in-play group with a contact
    /// strength. The group is one of Overall, GroundBall, LineDrive, FlyBall, Flare, PopUp, Bunts
    /// or Other. The strength is one of AllBIP, HardHit, MediumHit, SoftHit, VerySoftHit or
    /// OtherHit. For example, FlareSoftHit reads result.Flare.SoftHit and OtherOtherHit reads
    /// result.Other.OtherHit. The group here is Bunts, plural, as in the pitch report, and each
    /// group's first field is AllBIP rather than AllPitches.
    /// </summary>
    public static DataReportValue GetByColumn(this HittingApproachReportResult result, HittingApproachReportColumn column) =>
        column switch
        {
            HittingApproachReportColumn.Total => result.AllHitting,
            HittingApproachReportColumn.OverallAllBIP => result.Overall.AllBIP,
            HittingApproachReportColumn.OverallHardHit => result.Overall.HardHit,
            HittingApproachReportColumn.OverallMediumHit => result.Overall.MediumHit,
            HittingApproachReportColumn.OverallSoftHit => result.Overall.SoftHit,
            HittingApproachReportColumn.OverallVerySoftHit => result.Overall.VerySoftHit,
            HittingApproachReportColumn.OverallOtherHit => result.Overall.OtherHit,
            HittingApproachReportColumn.GroundBallAllBIP => result.GroundBall.AllBIP,
            HittingApproachReportColumn.GroundBallHardHit => result.GroundBall.HardHit,
            HittingApproachReportColumn.GroundBallMediumHit => result.GroundBall.MediumHit,
            HittingApproachReportColumn.GroundBallSoftHit => result.GroundBall.SoftHit,
            HittingApproachReportColumn.GroundBallVerySoftHit => result.GroundBall.VerySoftHit,
            HittingApproachReportColumn.GroundBallOtherHit => result.GroundBall.OtherHit,
            HittingApproachReportColumn.LineDriveAllBIP => result.LineDrive.AllBIP,
            HittingApproachReportColumn.LineDriveHardHit => result.LineDrive.HardHit,
            HittingApproachReportColumn.LineDriveMediumHit => result.LineDrive.MediumHit,
            HittingApproachReportColumn.LineDriveSoftHit => result.LineDrive.SoftHit,
            HittingApproachReportColumn.LineDriveVerySoftHit => result.LineDrive.VerySoftHit,
            HittingApproachReportColumn.LineDriveOtherHit => result.LineDrive.OtherHit,
            HittingApproachReportColumn.FlyBallAllBIP => result.FlyBall.AllBIP,
            HittingApproachReportColumn.FlyBallHardHit => result.FlyBall.HardHit,
            HittingApproachReportColumn.FlyBallMediumHit => result.FlyBall.MediumHit,
            HittingApproachReportColumn.FlyBallSoftHit => result.FlyBall.SoftHit,
            HittingApproachReportColumn.FlyBallVerySoftHit => result.FlyBall.VerySoftHit,
            HittingApproachReportColumn.FlyBallOtherHit => result.FlyBall.OtherHit,
            HittingApproachReportColumn.FlareAllBIP => result.Flare.AllBIP,
            HittingApproachReportColumn.FlareHardHit => result.Flare.HardHit,
            HittingApproachReportColumn.FlareMediumHit => result.Flare.MediumHit,
            HittingApproachReportColumn.FlareSoftHit => result.Flare.SoftHit,
            HittingApproachReportColumn.FlareVerySoftHit => result.Flare.VerySoftHit,
            HittingApproachReportColumn.FlareOtherHit => result.Flare.OtherHit,
            HittingApproachReportColumn.PopUpAllBIP => result.PopUp.AllBIP,
            HittingApproachReportColumn.PopUpHardHit => result.PopUp.HardHit,
            HittingApproachReportColumn.PopUpMediumHit => result.PopUp.MediumHit,
            HittingApproachReportColumn.PopUpSoftHit => result.PopUp.SoftHit,
            HittingApproachReportColumn.PopUpVerySoftHit => result.PopUp.VerySoftHit,
            HittingApproachReportColumn.PopUpOtherHit => result.PopUp.OtherHit,
            HittingApproachReportColumn.BuntsAllBIP => result.Bunts.AllBIP,
            HittingApproachReportColumn.BuntsHardHit => result.Bunts.HardHit,
            HittingApproachReportColumn.BuntsMediumHit => result.Bunts.MediumHit,
            HittingApproachReportColumn.BuntsSoftHit => result.Bunts.SoftHit,
            HittingApproachReportColumn.BuntsVerySoftHit => result.Bunts.VerySoftHit,
            HittingApproachReportColumn.BuntsOtherHit => result.Bunts.OtherHit,
            HittingApproachReportColumn.OtherAllBIP => result.Other.AllBIP,
            HittingApproachReportColumn.OtherHardHit => result.Other.HardHit,
            HittingApproachReportColumn.OtherMediumHit => result.Other.MediumHit,
            HittingApproachReportColumn.OtherSoftHit => result.Other.SoftHit,
            HittingApproachReportColumn.OtherVerySoftHit => result.Other.VerySoftHit,
            HittingApproachReportColumn.OtherOtherHit => result.Other.OtherHit,
            _ => throw new NotSupportedException<HittingApproachReportColumn>(column)
        };

    /// <summary>
    /// Total reads result.AllPitches, and the other columns read direct properties of the same
    /// name; no arm reaches into a group. Pitches and AllPitches are different properties behind
    /// different columns, so Total and Pitches are not interchangeable. NoSwing, TakeBall and
    /// TakeStrike sit beside Swing, SwingMiss, Foul and BIP as flat values. Any relation between
    /// them, such as parts adding up to a whole, is whatever the result already holds; nothing is
    /// checked or summed here.
    /// </summary>
    public static DataReportValue GetByColumn(this PlateDisciplineReportResult result, PlateDisciplineReportColumn column) =>
        column switch
        {
            PlateDisciplineReportColumn.Total => result.AllPitches,
            PlateDisciplineReportColumn.Pitches => result.Pitches,
            PlateDisciplineReportColumn.NoSwing => result.NoSwing,
            PlateDisciplineReportColumn.TakeBall => result.TakeBall,
            PlateDisciplineReportColumn.TakeStrike => result.TakeStrike,
            PlateDisciplineReportColumn.Swing => result.Swing,
            PlateDisciplineReportColumn.SwingMiss => result.SwingMiss,
            PlateDisciplineReportColumn.Foul => result.Foul,
            PlateDisciplineReportColumn.BIP => result.BIP,
            _ => throw new NotSupportedException<PlateDisciplineReportColumn>(column)
        };

    /// <summary>
    /// There is no Total column here; Pitches and BIP are the broadest values. Every arm reads a
    /// direct property with the column's own name, including the mixed-case BipSafeOther and
    /// BipOutOther. BIPSafe and BIPOut are separate properties from their part columns (H, FirstB
    /// to HR, ROE, FCSafe, and Out, FCOut, SAC, SF, DoublePlay). The code reads each one as stored
    /// and never adds parts together. A column missing from the switch, or an integer cast to
    /// BallInPlayReportColumn with no named member, throws.
    /// </summary>
    public static DataReportValue GetByColumn(this BallInPlayReportResult result, BallInPlayReportColumn column) =>
        column switch
        {
            BallInPlayReportColumn.Pitches => result.Pitches,
            BallInPlayReportColumn.BIP => result.BIP,
            BallInPlayReportColumn.GroundBall => result.GroundBall,
            BallInPlayReportColumn.LineDrive => result.LineDrive,
            BallInPlayReportColumn.FlyBall => result.FlyBall,
            BallInPlayReportColumn.Flare => result.Flare,
            BallInPlayReportColumn.PopUp => result.PopUp,
            BallInPlayReportColumn.Bunt => result.Bunt,
            BallInPlayReportColumn.BIPSafe => result.BIPSafe,
            BallInPlayReportColumn.H => result.H,
            BallInPlayReportColumn.FirstB => result.FirstB,
            BallInPlayReportColumn.SecondB => result.SecondB,
            BallInPlayReportColumn.ThirdB => result.ThirdB,
            BallInPlayReportColumn.HR => result.HR,
            BallInPlayReportColumn.ROE => result.ROE,
            BallInPlayReportColumn.FCSafe => result.FCSafe,
            BallInPlayReportColumn.BipSafeOther => result.BipSafeOther,
            BallInPlayReportColumn.BIPOut => result.BIPOut,
            BallInPlayReportColumn.Out => result.Out,
            BallInPlayReportColumn.FCOut => result.FCOut,
            BallInPlayReportColumn.SAC => result.SAC,
            BallInPlayReportColumn.SF => result.SF,
            BallInPlayReportColumn.DoublePlay => result.DoublePlay,
            BallInPlayReportColumn.BipOutOther => result.BipOutOther,
            _ => throw new NotSupportedException<BallInPlayReportColumn>(column)
        };

    /// <summary>
    /// Total reads the direct property AllPitches. Every other column is a ball type followed by an
    /// outcome field. The ball type is one of Overall, GroundBall, FlyBall, LineDrive, Flare,
    /// PopUp, Bunt or Other; the group here is Bunt, singular, unlike Bunts in the pitch and
    /// hitting reports. The outcome field is one of AllFieldingTouches, BIPOut, Out, Sacrifice,
    /// FCOut, DoubleOrTriplePlay, OtherOut, BIPSafe, Hits, FCSafe, FieldingErrors or OtherSafe. For
    /// example, PopUpFieldingErrors reads result.PopUp.FieldingErrors. OtherOtherOut and
    /// OtherOtherSafe read the Other group's OtherOut and OtherSafe fields.
    /// </summary>
    public static DataReportValue GetByColumn(this FieldingReportResult result, FieldingReportColumn column) =>
        column switch
        {
            FieldingReportColumn.Total => result.AllPitches,
            FieldingReportColumn.OverallAllFieldingTouches => result.Overall.AllFieldingTouches,
            FieldingReportColumn.OverallBIPOut => result.Overall.BIPOut,
            FieldingReportColumn.OverallOut => result.Overall.Out,
            FieldingReportColumn.OverallSacrifice => result.Overall.Sacrifice,
            FieldingReportColumn.OverallFCOut => result.Overall.FCOut,
            FieldingReportColumn.OverallDoubleOrTriplePlay => result.Overall.DoubleOrTriplePlay,
            FieldingReportColumn.OverallOtherOut => result.Overall.OtherOut,
            FieldingReportColumn.OverallBIPSafe => result.Overall.BIPSafe,
            FieldingReportColumn.OverallHits => result.Overall.Hits,
            FieldingReportColumn.OverallFCSafe => result.Overall.FCSafe,
            FieldingReportColumn.OverallFieldingErrors => result.Overall.FieldingErrors,
            FieldingReportColumn.OverallOtherSafe => result.Overall.OtherSafe,
            FieldingReportColumn.GroundBallAllFieldingTouches => result.GroundBall.AllFieldingTouches,
            FieldingReportColumn.GroundBallBIPOut => result.GroundBall.BIPOut,
            FieldingReportColumn.GroundBallOut => result.GroundBall.Out,
            FieldingReportColumn.GroundBallSacrifice => result.GroundBall.Sacrifice,
            FieldingReportColumn.GroundBallFCOut => result.GroundBall.FCOut,
            FieldingReportColumn.GroundBallDoubleOrTriplePlay => result.GroundBall.DoubleOrTriplePlay,
            FieldingReportColumn.GroundBallOtherOut => result.GroundBall.OtherOut,
            FieldingReportColumn.GroundBallBIPSafe => result.GroundBall.BIPSafe,
            FieldingReportColumn.GroundBallHits => result.GroundBall.Hits,
            FieldingReportColumn.GroundBallFCSafe => result.GroundBall.FCSafe,
            FieldingReportColumn.GroundBallFieldingErrors => result.GroundBall.FieldingErrors,
            FieldingReportColumn.GroundBallOtherSafe => result.GroundBall.OtherSafe,
            FieldingReportColumn.FlyBallAllFieldingTouches => result.FlyBall.AllFieldingTouches,
            FieldingReportColumn.FlyBallBIPOut => result.FlyBall.BIPOut,
            FieldingReportColumn.FlyBallOut => result.FlyBall.Out,
            FieldingReportColumn.FlyBallSacrifice => result.FlyBall.Sacrifice,
            FieldingReportColumn.FlyBallFCOut => result.FlyBall.FCOut,
            FieldingReportColumn.FlyBallDoubleOrTriplePlay => result.FlyBall.DoubleOrTriplePlay,
            FieldingReportColumn.FlyBallOtherOut => result.FlyBall.OtherOut,
            FieldingReportColumn.FlyBallBIPSafe => result.FlyBall.BIPSafe,
            FieldingReportColumn.FlyBallHits => result.FlyBall.Hits,
            FieldingReportColumn.FlyBallFCSafe => result.FlyBall.FCSafe,
            FieldingReportColumn.FlyBallFieldingErrors => result.FlyBall.FieldingErrors,
            FieldingReportColumn.FlyBallOtherSafe => result.FlyBall.OtherSafe,
            FieldingReportColumn.LineDriveAllFieldingTouches => result.LineDrive.AllFieldingTouches,
            FieldingReportColumn.LineDriveBIPOut => result.LineDrive.BIPOut,
            FieldingReportColumn.LineDriveOut => result.LineDrive.Out,
            FieldingReportColumn.LineDriveSacrifice => result.LineDrive.Sacrifice,
            FieldingReportColumn.LineDriveFCOut => result.LineDrive.FCOut,
            FieldingReportColumn.LineDriveDoubleOrTriplePlay => result.LineDrive.DoubleOrTriplePlay,
            FieldingReportColumn.LineDriveOtherOut => result.LineDrive.OtherOut,
            FieldingReportColumn.LineDriveBIPSafe => result.LineDrive.BIPSafe,
            FieldingReportColumn.LineDriveHits => result.LineDrive.Hits,
            FieldingReportColumn.LineDriveFCSafe => result.LineDrive.FCSafe,
            FieldingReportColumn.LineDriveFieldingErrors => result.LineDrive.FieldingErrors,
            FieldingReportColumn.LineDriveOtherSafe => result.LineDrive.OtherSafe,
            FieldingReportColumn.FlareAllFieldingTouches => result.Flare.AllFieldingTouches,
            FieldingReportColumn.FlareBIPOut => result.Flare.BIPOut,
            FieldingReportColumn.FlareOut => result.Flare.Out,
            FieldingReportColumn.FlareSacrifice => result.Flare.Sacrifice,
            FieldingReportColumn.FlareFCOut => result.Flare.FCOut,
            FieldingReportColumn.FlareDoubleOrTriplePlay => result.Flare.DoubleOrTriplePlay,
            FieldingReportColumn.FlareOtherOut => result.Flare.OtherOut,
            FieldingReportColumn.FlareBIPSafe => result.Flare.BIPSafe,
            FieldingReportColumn.FlareHits => result.Flare.Hits,
            FieldingReportColumn.FlareFCSafe => result.Flare.FCSafe,
            FieldingReportColumn.FlareFieldingErrors => result.Flare.FieldingErrors,
            FieldingReportColumn.FlareOtherSafe => result.Flare.OtherSafe,
            FieldingReportColumn.PopUpAllFieldingTouches => result.PopUp.AllFieldingTouches,
            FieldingReportColumn.PopUpBIPOut => result.PopUp.BIPOut,
            FieldingReportColumn.PopUpOut => result.PopUp.Out,
            FieldingReportColumn.PopUpSacrifice => result.PopUp.Sacrifice,
            FieldingReportColumn.PopUpFCOut => result.PopUp.FCOut,
            FieldingReportColumn.PopUpDoubleOrTriplePlay => result.PopUp.DoubleOrTriplePlay,
            FieldingReportColumn.PopUpOtherOut => result.PopUp.OtherOut,
            FieldingReportColumn.PopUpBIPSafe => result.PopUp.BIPSafe,
            FieldingReportColumn.PopUpHits => result.PopUp.Hits,
            FieldingReportColumn.PopUpFCSafe => result.PopUp.FCSafe,
            FieldingReportColumn.PopUpFieldingErrors => result.PopUp.FieldingErrors,
            FieldingReportColumn.PopUpOtherSafe => result.PopUp.OtherSafe,
            FieldingReportColumn.BuntAllFieldingTouches => result.Bunt.AllFieldingTouches,
            FieldingReportColumn.BuntBIPOut => result.Bunt.BIPOut,
            FieldingReportColumn.BuntOut => result.Bunt.Out,
            FieldingReportColumn.BuntSacrifice => result.Bunt.Sacrifice,
            FieldingReportColumn.BuntFCOut => result.Bunt.FCOut,
            FieldingReportColumn.BuntDoubleOrTriplePlay => result.Bunt.DoubleOrTriplePlay,
            FieldingReportColumn.BuntOtherOut => result.Bunt.OtherOut,
            FieldingReportColumn.BuntBIPSafe => result.Bunt.BIPSafe,
            FieldingReportColumn.BuntHits => result.Bunt.Hits,
            FieldingReportColumn.BuntFCSafe => result.Bunt.FCSafe,
            FieldingReportColumn.BuntFieldingErrors => result.Bunt.FieldingErrors,
            FieldingReportColumn.BuntOtherSafe => result.Bunt.OtherSafe,
            FieldingReportColumn.OtherAllFieldingTouches => result.Other.AllFieldingTouches,
            FieldingReportColumn.OtherBIPOut => result.Other.BIPOut,
            FieldingReportColumn.OtherOut => result.Other.Out,
            FieldingReportColumn.OtherSacrifice => result.Other.Sacrifice,
            FieldingReportColumn.OtherFCOut => result.Other.FCOut,
            FieldingReportColumn.OtherDoubleOrTriplePlay => result.Other.DoubleOrTriplePlay,
            FieldingReportColumn.OtherOtherOut => result.Other.OtherOut,
            FieldingReportColumn.OtherBIPSafe => result.Other.BIPSafe,
            FieldingReportColumn.OtherHits => result.Other.Hits,
            FieldingReportColumn.OtherFCSafe => result.Other.FCSafe,
            FieldingReportColumn.OtherFieldingErrors => result.Other.FieldingErrors,
            FieldingReportColumn.OtherOtherSafe => result.Other.OtherSafe,
            _ => throw new NotSupportedException<FieldingReportColumn>(column)
        };

    /// <summary>
    /// Total reads the direct property AllPitches. The other columns pair a throw context with a
    /// target. The context is one of Overall, BIPSafe, BIPOuts or BIPThrowingError, and the target
    /// is one of AllThrows, ToFirstBase, ToSecondBase, ToThirdBase, ToHome or ToCutoff. For
    /// example, BIPOutsToHome reads result.BIPOuts.ToHome. Here BIPSafe is a group with its own
    /// targets, not a single value as in the ball-in-play report, so BIPSafeAllThrows is the value
    /// nearest to a plain BIPSafe total.
    /// </summary>
    public static DataReportValue GetByColumn(this ThrowingReportResult result, ThrowingReportColumn column) =>
        column switch
        {
            ThrowingReportColumn.Total => result.AllPitches,
            ThrowingReportColumn.OverallAllThrows => result.Overall.AllThrows,
            ThrowingReportColumn.OverallToFirstBase => result.Overall.ToFirstBase,
            ThrowingReportColumn.OverallToSecondBase => result.Overall.ToSecondBase,
            ThrowingReportColumn.OverallToThirdBase => result.Overall.ToThirdBase,
            ThrowingReportColumn.OverallToHome => result.Overall.ToHome,
            ThrowingReportColumn.OverallToCutoff => result.Overall.ToCutoff,
            ThrowingReportColumn.BIPSafeAllThrows => result.BIPSafe.AllThrows,
            ThrowingReportColumn.BIPSafeToFirstBase => result.BIPSafe.ToFirstBase,
            ThrowingReportColumn.BIPSafeToSecondBase => result.BIPSafe.ToSecondBase,
            ThrowingReportColumn.BIPSafeToThirdBase => result.BIPSafe.ToThirdBase,
            ThrowingReportColumn.BIPSafeToHome => result.BIPSafe.ToHome,
            ThrowingReportColumn.BIPSafeToCutoff => result.BIPSafe.ToCutoff,
            ThrowingReportColumn.BIPOutsAllThrows => result.BIPOuts.AllThrows,
            ThrowingReportColumn.BIPOutsToFirstBase => result.BIPOuts.ToFirstBase,
            ThrowingReportColumn.BIPOutsToSecondBase => result.BIPOuts.ToSecondBase,
            ThrowingReportColumn.BIPOutsToThirdBase => result.BIPOuts.ToThirdBase,
            ThrowingReportColumn.BIPOutsToHome => result.BIPOuts.ToHome,
            ThrowingReportColumn.BIPOutsToCutoff => result.BIPOuts.ToCutoff,
            ThrowingReportColumn.BIPThrowingErrorAllThrows => result.BIPThrowingError.AllThrows,
            ThrowingReportColumn.BIPThrowingErrorToFirstBase => result.BIPThrowingError.ToFirstBase,
            ThrowingReportColumn.BIPThrowingErrorToSecondBase => result.BIPThrowingError.ToSecondBase,
            ThrowingReportColumn.BIPThrowingErrorToThirdBase => result.BIPThrowingError.ToThirdBase,
            ThrowingReportColumn.BIPThrowingErrorToHome => result.BIPThrowingError.ToHome,
            ThrowingReportColumn.BIPThrowingErrorToCutoff => result.BIPThrowingError.ToCutoff,
            _ => throw new NotSupportedException<ThrowingReportColumn>(column)
        };

    /// <summary>
    /// Total reads the direct property AllPitches. Every other column is a count situation followed
    /// by a running outcome: SBAttempts, SB, CS, RunnerGoing or DefensiveIndifference. The
    /// situations are all direct properties of the result: Overall, PitcherAheadInCount,
    /// HitterAheadInCount, HittersCount, TwoStrikes, TwoStrikesExcluding32, Even, FirstPitch, and
    /// one property for each count from Count01 to Count32. There is no Count00 arm; FirstPitch
    /// stands in that place. For example, Count31CS reads result.Count31.CS, with no nested Counts
    /// group as in the count report.
    /// </summary>
    public static DataReportValue GetByColumn(this BaserunningReportResult result, BaserunningReportColumn column) =>
        column switch
        {
            BaserunningReportColumn.Total => result.AllPitches,
            BaserunningReportColumn.OverallSBAttempts => result.Overall.SBAttempts,
            BaserunningReportColumn.OverallSB => result.Overall.SB,
            BaserunningReportColumn.OverallCS => result.Overall.CS,
            BaserunningReportColumn.OverallRunnerGoing => result.Overall.RunnerGoing,
            BaserunningReportColumn.OverallDefensiveIndifference => result.Overall.DefensiveIndifference,
            BaserunningReportColumn.PitcherAheadInCountSBAttempts => result.PitcherAheadInCount.SBAttempts,
            BaserunningReportColumn.PitcherAheadInCountSB => result.PitcherAheadInCount.SB,
            BaserunningReportColumn.PitcherAheadInCountCS => result.PitcherAheadInCount.CS,
            BaserunningReportColumn.PitcherAheadInCountRunnerGoing => result.PitcherAheadInCount.RunnerGoing,
            BaserunningReportColumn.PitcherAheadInCountDefensiveIndifference => result.PitcherAheadInCount.DefensiveIndifference,
            BaserunningReportColumn.HitterAheadInCountSBAttempts => result.HitterAheadInCount.SBAttempts,
            BaserunningReportColumn.HitterAheadInCountSB => result.HitterAheadInCount.SB,
            BaserunningReportColumn.HitterAheadInCountCS => result.HitterAheadInCount.CS,
            BaserunningReportColumn.HitterAheadInCountRunnerGoing => result.HitterAheadInCount.RunnerGoing,
            BaserunningReportColumn.HitterAheadInCountDefensiveIndifference => result.HitterAheadInCount.DefensiveIndifference,
            BaserunningReportColumn.HittersCountSBAttempts => result.HittersCount.SBAttempts,
            BaserunningReportColumn.HittersCountSB => result.HittersCount.SB,
            BaserunningReportColumn.HittersCountCS => result.HittersCount.CS,
            BaserunningReportColumn.HittersCountRunnerGoing => result.HittersCount.RunnerGoing,
            BaserunningReportColumn.HittersCountDefensiveIndifference => result.HittersCount.DefensiveIndifference,
            BaserunningReportColumn.TwoStrikesSBAttempts => result.TwoStrikes.SBAttempts,
            BaserunningReportColumn.TwoStrikesSB => result.TwoStrikes.SB,
            BaserunningReportColumn.TwoStrikesCS => result.TwoStrikes.CS,
            BaserunningReportColumn.TwoStrikesRunnerGoing => result.TwoStrikes.RunnerGoing,
            BaserunningReportColumn.TwoStrikesDefensiveIndifference => result.TwoStrikes.DefensiveIndifference,
            BaserunningReportColumn.TwoStrikesExcluding32SBAttempts => result.TwoStrikesExcluding32.SBAttempts,
            BaserunningReportColumn.TwoStrikesExcluding32SB => result.TwoStrikesExcluding32.SB,
            BaserunningReportColumn.TwoStrikesExcluding32CS => result.TwoStrikesExcluding32.CS,
            BaserunningReportColumn.TwoStrikesExcluding32RunnerGoing => result.TwoStrikesExcluding32.RunnerGoing,
            BaserunningReportColumn.TwoStrikesExcluding32DefensiveIndifference => result.TwoStrikesExcluding32.DefensiveIndifference,
            BaserunningReportColumn.EvenSBAttempts => result.Even.SBAttempts,
            BaserunningReportColumn.EvenSB => result.Even.SB,
            BaserunningReportColumn.EvenCS => result.Even.CS,
            BaserunningReportColumn.EvenRunnerGoing => result.Even.RunnerGoing,
            BaserunningReportColumn.EvenDefensiveIndifference => result.Even.DefensiveIndifference,
            BaserunningReportColumn.FirstPitchSBAttempts => result.FirstPitch.SBAttempts,
            BaserunningReportColumn.FirstPitchSB => result.FirstPitch.SB,
            BaserunningReportColumn.FirstPitchCS => result.FirstPitch.CS,
            BaserunningReportColumn.FirstPitchRunnerGoing => result.FirstPitch.RunnerGoing,
            BaserunningReportColumn.FirstPitchDefensiveIndifference => result.FirstPitch.DefensiveIndifference,
            BaserunningReportColumn.Count01SBAttempts => result.Count01.SBAttempts,
            BaserunningReportColumn.Count01SB => result.Count01.SB,
            BaserunningReportColumn.Count01CS => result.Count01.CS,
            BaserunningReportColumn.Count01RunnerGoing => result.Count01.RunnerGoing,
            BaserunningReportColumn.Count01DefensiveIndifference => result.Count01.DefensiveIndifference,
            BaserunningReportColumn.Count02SBAttempts => result.Count02.SBAttempts,
            BaserunningReportColumn.Count02SB => result.Count02.SB,
            BaserunningReportColumn.Count02CS => result.Count02.CS,
            BaserunningReportColumn.Count02RunnerGoing => result.Count02.RunnerGoing,
            BaserunningReportColumn.Count02DefensiveIndifference => result.Count02.DefensiveIndifference,
            BaserunningReportColumn.Count10SBAttempts => result.Count10.SBAttempts,
            BaserunningReportColumn.Count10SB => result.Count10.SB,
            BaserunningReportColumn.Count10CS => result.Count10.CS,
            BaserunningReportColumn.Count10RunnerGoing => result.Count10.RunnerGoing,
            BaserunningReportColumn.Count10DefensiveIndifference => result.Count10.DefensiveIndifference,
            BaserunningReportColumn.Count11SBAttempts => result.Count11.SBAttempts,
            BaserunningReportColumn.Count11SB => result.Count11.SB,
            BaserunningReportColumn.Count11CS => result.Count11.CS,
            BaserunningReportColumn.Count11RunnerGoing => result.Count11.RunnerGoing,
            BaserunningReportColumn.Count11DefensiveIndifference => result.Count11.DefensiveIndifference,
            BaserunningReportColumn.Count12SBAttempts => result.Count12.SBAttempts,
            BaserunningReportColumn.Count12SB => result.Count12.SB,
            BaserunningReportColumn.Count12CS => result.Count12.CS,
            BaserunningReportColumn.Count12RunnerGoing => result.Count12.RunnerGoing,
            BaserunningReportColumn.Count12DefensiveIndifference => result.Count12.DefensiveIndifference,
            BaserunningReportColumn.Count20SBAttempts => result.Count20.SBAttempts,
            BaserunningReportColumn.Count20SB => result.Count20.SB,
            BaserunningReportColumn.Count20CS => result.Count20.CS,
            BaserunningReportColumn.Count20RunnerGoing => result.Count20.RunnerGoing,
            BaserunningReportColumn.Count20DefensiveIndifference => result.Count20.DefensiveIndifference,
            BaserunningReportColumn.Count21SBAttempts => result.Count21.SBAttempts,
            BaserunningReportColumn.Count21SB => result.Count21.SB,
            BaserunningReportColumn.Count21CS => result.Count21.CS,
            BaserunningReportColumn.Count21RunnerGoing => result.Count21.RunnerGoing,
            BaserunningReportColumn.Count21DefensiveIndifference => result.Count21.DefensiveIndifference,
            BaserunningReportColumn.Count22SBAttempts => result.Count22.SBAttempts,
            BaserunningReportColumn.Count22SB => result.Count22.SB,
            BaserunningReportColumn.Count22CS => result.Count22.CS,
            BaserunningReportColumn.Count22RunnerGoing => result.Count22.RunnerGoing,
            BaserunningReportColumn.Count22DefensiveIndifference => result.Count22.DefensiveIndifference,
            BaserunningReportColumn.Count30SBAttempts => result.Count30.SBAttempts,
            BaserunningReportColumn.Count30SB => result.Count30.SB,
            BaserunningReportColumn.Count30CS => result.Count30.CS,
            BaserunningReportColumn.Count30RunnerGoing => result.Count30.RunnerGoing,
            BaserunningReportColumn.Count30DefensiveIndifference => result.Count30.DefensiveIndifference,
            BaserunningReportColumn.Count31SBAttempts => result.Count31.SBAttempts,
            BaserunningReportColumn.Count31SB => result.Count31.SB,
            BaserunningReportColumn.Count31CS => result.Count31.CS,
            BaserunningReportColumn.Count31RunnerGoing => result.Count31.RunnerGoing,
            BaserunningReportColumn.Count31DefensiveIndifference => result.Count31.DefensiveIndifference,
            BaserunningReportColumn.Count32SBAttempts => result.Count32.SBAttempts,
            BaserunningReportColumn.Count32SB => result.Count32.SB,
            BaserunningReportColumn.Count32CS => result.Count32.CS,
            BaserunningReportColumn.Count32RunnerGoing => result.Count32.RunnerGoing,
            BaserunningReportColumn.Count32DefensiveIndifference => result.Count32.DefensiveIndifference,
            _ => throw new NotSupportedException<BaserunningReportColumn>(column)
        };

    /// <summary>
    /// Total reads the direct property AllPitches. The Overall group has its own fields:
    /// ShowingBunt, Offer, Result and BIP. The four SacrificeBuntAttempt groups (All, Normal,
    /// Safety, Suicide) each expose ShowingBunt, Attempt, BIP, Success and Other. The four
    /// HitBuntAttempt groups (All, Standard, Drag, Push) expose the same fields except Hit in place
    /// of Success. For example, HitBuntAttemptDragHit reads result.HitBuntAttemptDrag.Hit. A
    /// sacrifice column ending in Hit, or an Overall column ending in Attempt, has no arm and would
    /// throw.
    /// </summary>
    public static DataReportValue GetByColumn(this BuntAttemptsReportResult result, BuntAttemptsReportColumn column) =>
        column switch
        {
            BuntAttemptsReportColumn.Total => result.AllPitches,
            BuntAttemptsReportColumn.OverallShowingBunt => result.Overall.ShowingBunt,
            BuntAttemptsReportColumn.OverallOffer => result.Overall.Offer,
            BuntAttemptsReportColumn.OverallResult => result.Overall.Result,
            BuntAttemptsReportColumn.OverallBIP => result.Overall.BIP,
            BuntAttemptsReportColumn.SacrificeBuntAttemptAllShowingBunt => result.SacrificeBuntAttemptAll.ShowingBunt,
            BuntAttemptsReportColumn.SacrificeBuntAttemptAllAttempt => result.SacrificeBuntAttemptAll.Attempt,
            BuntAttemptsReportColumn.SacrificeBuntAttemptAllBIP => result.SacrificeBuntAttemptAll.BIP,
            BuntAttemptsReportColumn.SacrificeBuntAttemptAllSuccess => result.SacrificeBuntAttemptAll.Success,
            BuntAttemptsReportColumn.SacrificeBuntAttemptAllOther => result.SacrificeBuntAttemptAll.Other,
            BuntAttemptsReportColumn.SacrificeBuntAttemptNormalShowingBunt => result.SacrificeBuntAttemptNormal.ShowingBunt,
            BuntAttemptsReportColumn.SacrificeBuntAttemptNormalAttempt => result.SacrificeBuntAttemptNormal.Attempt,
            BuntAttemptsReportColumn.SacrificeBuntAttemptNormalBIP => result.SacrificeBuntAttemptNormal.BIP,
            BuntAttemptsReportColumn.SacrificeBuntAttemptNormalSuccess => result.SacrificeBuntAttemptNormal.Success,
            BuntAttemptsReportColumn.SacrificeBuntAttemptNormalOther => result.SacrificeBuntAttemptNormal.Other,
            BuntAttemptsReportColumn.SacrificeBuntAttemptSafetyShowingBunt => result.SacrificeBuntAttemptSafety.ShowingBunt,
            BuntAttemptsReportColumn.SacrificeBuntAttemptSafetyAttempt => result.SacrificeBuntAttemptSafety.Attempt,
            BuntAttemptsReportColumn.SacrificeBuntAttemptSafetyBIP => result.SacrificeBuntAttemptSafety.BIP,
            BuntAttemptsReportColumn.SacrificeBuntAttemptSafetySuccess => result.SacrificeBuntAttemptSafety.Success,
            BuntAttemptsReportColumn.SacrificeBuntAttemptSafetyOther => result.SacrificeBuntAttemptSafety.Other,
            BuntAttemptsReportColumn.SacrificeBuntAttemptSuicideShowingBunt => result.SacrificeBuntAttemptSuicide.ShowingBunt,
            BuntAttemptsReportColumn.SacrificeBuntAttemptSuicideAttempt => result.SacrificeBuntAttemptSuicide.Attempt,
            BuntAttemptsReportColumn.SacrificeBuntAttemptSuicideBIP => result.SacrificeBuntAttemptSuicide.BIP,
            BuntAttemptsReportColumn.SacrificeBuntAttemptSuicideSuccess => result.SacrificeBuntAttemptSuicide.Success,
            BuntAttemptsReportColumn.SacrificeBuntAttemptSuicideOther => result.SacrificeBuntAttemptSuicide.Other,
            BuntAttemptsReportColumn.HitBuntAttemptAllShowingBunt => result.HitBuntAttemptAll.ShowingBunt,
            BuntAttemptsReportColumn.HitBuntAttemptAllAttempt => result.HitBuntAttemptAll.Attempt,
            BuntAttemptsReportColumn.HitBuntAttemptAllBIP => result.HitBuntAttemptAll.BIP,
            BuntAttemptsReportColumn.HitBuntAttemptAllHit => result.HitBuntAttemptAll.Hit,
            BuntAttemptsReportColumn.HitBuntAttemptAllOther => result.HitBuntAttemptAll.Other,
            BuntAttemptsReportColumn.HitBuntAttemptStandardShowingBunt => result.HitBuntAttemptStandard.ShowingBunt,
            BuntAttemptsReportColumn.HitBuntAttemptStandardAttempt => result.HitBuntAttemptStandard.Attempt,
            BuntAttemptsReportColumn.HitBuntAttemptStandardBIP => result.HitBuntAttemptStandard.BIP,
            BuntAttemptsReportColumn.HitBuntAttemptStandardHit => result.HitBuntAttemptStandard.Hit,
            BuntAttemptsReportColumn.HitBuntAttemptStandardOther => result.HitBuntAttemptStandard.Other,
            BuntAttemptsReportColumn.HitBuntAttemptDragShowingBunt => result.HitBuntAttemptDrag.ShowingBunt,
            BuntAttemptsReportColumn.HitBuntAttemptDragAttempt => result.HitBuntAttemptDrag.Attempt,
            BuntAttemptsReportColumn.HitBuntAttemptDragBIP => result.HitBuntAttemptDrag.BIP,
            BuntAttemptsReportColumn.HitBuntAttemptDragHit => result.HitBuntAttemptDrag.Hit,
            BuntAttemptsReportColumn.HitBuntAttemptDragOther => result.HitBuntAttemptDrag.Other,
            BuntAttemptsReportColumn.HitBuntAttemptPushShowingBunt => result.HitBuntAttemptPush.ShowingBunt,
            BuntAttemptsReportColumn.HitBuntAttemptPushAttempt => result.HitBuntAttemptPush.Attempt,
            BuntAttemptsReportColumn.HitBuntAttemptPushBIP => result.HitBuntAttemptPush.BIP,
            BuntAttemptsReportColumn.HitBuntAttemptPushHit => result.HitBuntAttemptPush.Hit,
            BuntAttemptsReportColumn.HitBuntAttemptPushOther => result.HitBuntAttemptPush.Other,
            _ => throw new NotSupportedException<BuntAttemptsReportColumn>(column)
        };

    /// <summary>
    /// There is no Total column. Two groups carry their prefix into the field name. Pitches columns
    /// read PitchesRes with the same name, so PitchesHr reads result.PitchesRes.PitchesHr.
    /// PitchType columns read PitchTypeRes in the same way, and each count has a Pct partner, such
    /// as PitchTypeMiss and PitchTypeMissPct. Five more groups (PitchResultRes, BipTypeRes,
    /// BuntBipTypeRes, BipResultRes, NonBipResultRes) have plain Total and Pct fields. For those
    /// the column prefix picks the group, so BipResultPct reads result.BipResultRes.Pct.
    /// </summary>
    public static DataReportValue GetByColumn(this BasicStatsReportResult result, BasicStatsReportColumn column) =>
        column switch
        {
            BasicStatsReportColumn.Pitches => result.PitchesRes.Pitches,
            BasicStatsReportColumn.PitchesG => result.PitchesRes.PitchesG,
            BasicStatsReportColumn.PitchesPabf => result.PitchesRes.PitchesPabf,
            BasicStatsReportColumn.PitchesAb => result.PitchesRes.PitchesAb,
            BasicStatsReportColumn.PitchesBip => result.PitchesRes.PitchesBip,
            BasicStatsReportColumn.PitchesR => result.PitchesRes.PitchesR,
            BasicStatsReportColumn.PitchesH => result.PitchesRes.PitchesH,
            BasicStatsReportColumn.PitchesFirstB => result.PitchesRes.PitchesFirstB,
            BasicStatsReportColumn.PitchesSecondB => result.PitchesRes.PitchesSecondB,
            BasicStatsReportColumn.PitchesThirdB => result.PitchesRes.PitchesThirdB,
            BasicStatsReportColumn.PitchesHr => result.PitchesRes.PitchesHr,
            BasicStatsReportColumn.PitchesRbi => result.PitchesRes.PitchesRbi,
            BasicStatsReportColumn.PitchesRoe => result.PitchesRes.PitchesRoe,
            BasicStatsReportColumn.PitchesBb => result.PitchesRes.PitchesBb,
            BasicStatsReportColumn.PitchesIbb => result.PitchesRes.PitchesIbb,
            BasicStatsReportColumn.PitchesK => result.PitchesRes.PitchesK,
            BasicStatsReportColumn.PitchesHbp => result.PitchesRes.PitchesHbp,
            BasicStatsReportColumn.PitchesSh => result.PitchesRes.PitchesSh,
            BasicStatsReportColumn.PitchesSf => result.PitchesRes.PitchesSf,
            BasicStatsReportColumn.PitchesAvg => result.PitchesRes.PitchesAvg,
            BasicStatsReportColumn.PitchesObp => result.PitchesRes.PitchesObp,
            BasicStatsReportColumn.PitchesSlg => result.PitchesRes.PitchesSlg,
            BasicStatsReportColumn.PitchesOps => result.PitchesRes.PitchesOps,
            BasicStatsReportColumn.PitchTypeTotal => result.PitchTypeRes.PitchTypeTotal,
            BasicStatsReportColumn.PitchTypePct => result.PitchTypeRes.PitchTypePct,
            BasicStatsReportColumn.PitchTypeBall => result.PitchTypeRes.PitchTypeBall,
            BasicStatsReportColumn.PitchTypeBallPct => result.PitchTypeRes.PitchTypeBallPct,
            BasicStatsReportColumn.PitchTypeStrike => result.PitchTypeRes.PitchTypeStrike,
            BasicStatsReportColumn.PitchTypeStrikePct => result.PitchTypeRes.PitchTypeStrikePct,
            BasicStatsReportColumn.PitchTypeSwing => result.PitchTypeRes.PitchTypeSwing,
            BasicStatsReportColumn.PitchTypeSwingPct => result.PitchTypeRes.PitchTypeSwingPct,
            BasicStatsReportColumn.PitchTypeMiss => result.PitchTypeRes.PitchTypeMiss,
            BasicStatsReportColumn.PitchTypeMissPct => result.PitchTypeRes.PitchTypeMissPct,
            BasicStatsReportColumn.PitchTypeChase => result.PitchTypeRes.PitchTypeChase,
            BasicStatsReportColumn.PitchTypeChasePct => result.PitchTypeRes.PitchTypeChasePct,
            BasicStatsReportColumn.PitchResultTotal => result.PitchResultRes.Total,
            BasicStatsReportColumn.PitchResultPct => result.PitchResultRes.Pct,
            BasicStatsReportColumn.BipTypeTotal => result.BipTypeRes.Total,
            BasicStatsReportColumn.BipTypePct => result.BipTypeRes.Pct,
            BasicStatsReportColumn.BuntBipTypeTotal => result.BuntBipTypeRes.Total,
            BasicStatsReportColumn.BuntBipTypePct => result.BuntBipTypeRes.Pct,
            BasicStatsReportColumn.BipResultTotal => result.BipResultRes.Total,
            BasicStatsReportColumn.BipResultPct => result.BipResultRes.Pct,
            BasicStatsReportColumn.NonBipResultTotal => result.NonBipResultRes.Total,
            BasicStatsReportColumn.NonBipResultPct => result.NonBipResultRes.Pct,
            _ => throw new NotSupportedException<BasicStatsReportColumn>(column)
        };

    /// <summary>
    /// The shape follows the pickoff report without its AllPitches and Outs columns. Total and FPS
    /// are direct properties. The lead columns read the Lead group: PitcherAhead, HitterAhead,
    /// HittersCount and Even. Strikes2 and Strikes2Excluding32 read the Strikes group. Count00 to
    /// Count32 read the Counts group, balls first in the name. Unlike the count report, this one
    /// keeps the lead fields in a group named Lead, not LeadOptions. It also has no zero- or
    /// one-strike columns.
    /// </summary>
    public static DataReportValue GetByColumn(this PitchSummaryReportResult result, PitchSummaryReportColumn column) =>
        column switch
        {
            PitchSummaryReportColumn.Total => result.Total,
            PitchSummaryReportColumn.PitcherAhead => result.Lead.PitcherAhead,
            PitchSummaryReportColumn.HitterAhead => result.Lead.HitterAhead,
            PitchSummaryReportColumn.HittersCount => result.Lead.HittersCount,
            PitchSummaryReportColumn.Even => result.Lead.Even,
            PitchSummaryReportColumn.Strikes2 => result.Strikes.Strikes2,
            PitchSummaryReportColumn.Strikes2Excluding32 => result.Strikes.Strikes2Excluding32,
            PitchSummaryReportColumn.FPS => result.FPS,
            PitchSummaryReportColumn.Count00 => result.Counts.Count00,
            PitchSummaryReportColumn.Count01 => result.Counts.Count01,
            PitchSummaryReportColumn.Count02 => result.Counts.Count02,
            PitchSummaryReportColumn.Count10 => result.Counts.Count10,
            PitchSummaryReportColumn.Count11 => result.Counts.Count11,
            PitchSummaryReportColumn.Count12 => result.Counts.Count12,
            PitchSummaryReportColumn.Count20 => result.Counts.Count20,
            PitchSummaryReportColumn.Count21 => result.Counts.Count21,
            PitchSummaryReportColumn.Count22 => result.Counts.Count22,
            PitchSummaryReportColumn.Count30 => result.Counts.Count30,
            PitchSummaryReportColumn.Count31 => result.Counts.Count31,
            PitchSummaryReportColumn.Count32 => result.Counts.Count32,
            _ => throw new NotSupportedException<PitchSummaryReportColumn>(column)
        };

    /// <summary>
    /// Narrows a combined bunt/fly-ball value by its number, not its name. The value is cast to
    /// int, and Enum.IsDefined checks whether AllFlyBalls has a member with exactly that number. If
    /// it does, that member is returned; otherwise the result is AllFlyBalls.None. So a combined
    /// member maps to whichever fly-ball member shares its number. Enum.IsDefined matches only
    /// named values, so an unnamed combination of bits also gives None. The boxed int must match
    /// AllFlyBalls's underlying type; otherwise Enum.IsDefined throws ArgumentException instead of
    /// returning None.
    /// </summary>
    public static ThrowingRowGeneraL.AllFlyBalls GetAsFlyBall(this ThrowingRowGeneraL.AllBuntAndFlyBalls all) =>
        Enum.IsDefined(typeof(ThrowingRowGeneraL.AllFlyBalls), (int)all) 
            ? (ThrowingRowGeneraL.AllFlyBalls)all 
            : ThrowingRowGeneraL.AllFlyBalls.None;

    /// <summary>
    /// Does the same for bunts as GetAsFlyBall does for fly balls. The combined value's number is
    /// tested against the named members of AllBunts with Enum.IsDefined and cast only when one has
    /// that exact number. Every other value gives AllBunts.None, so a value with no bunt member
    /// never comes back as a stray cast number. Calling both helpers on one value returns both
    /// matches when the two enums each name that number. When only one names it, the other helper
    /// returns None. As above, AllBunts must use int as its underlying type for the check to run
    /// without an exception.
    /// </summary>
    public static ThrowingRowGeneraL.AllBunts GetAsBunt(this ThrowingRowGeneraL.AllBuntAndFlyBalls all) =>
        Enum.IsDefined(typeof(ThrowingRowGeneraL.AllBunts), (int)all)
            ? (ThrowingRowGeneraL.AllBunts)all 
            : ThrowingRowGeneraL.AllBunts.None;
}
