/*
 * Names the pitch report columns: None and Total, then fourteen groups of five, one per pitch
 * outcome or ball-in-play type. Each group is split into all pitches, fastballs, breaking balls,
 * off-speed and other.
 */
namespace Pelberia.Baseball.Model.DataPanel;
public enum PitchReportColumn
{
    None,
    Total,
    OverallAllPitches, OverallFastballs, OverallBreakingBalls, OverallOffSpeed, OverallOther,
    TakeBallAllPitches, TakeBallFastballs, TakeBallBreakingBalls, TakeBallOffSpeed, TakeBallOther,
    TakeStrikeAllPitches, TakeStrikeFastballs, TakeStrikeBreakingBalls, TakeStrikeOffSpeed, TakeStrikeOther,
    SwingAllPitches, SwingFastballs, SwingBreakingBalls, SwingOffSpeed, SwingOther,
    SwingMissAllPitches, SwingMissFastballs, SwingMissBreakingBalls, SwingMissOffSpeed, SwingMissOther,
    FoulAllPitches, FoulFastballs, FoulBreakingBalls, FoulOffSpeed, FoulOther,
    BIPAllPitches, BIPFastballs, BIPBreakingBalls, BIPOffSpeed, BIPOther,
    /// <summary>
    /// Ball-in-play types start here. Group k starts at 2 + 5k, so GroundBallAllPitches, in the
    /// eighth group, is 37.
    /// </summary>
    GroundBallAllPitches, GroundBallFastballs, GroundBallBreakingBalls, GroundBallOffSpeed, GroundBallOther,
    LineDriveAllPitches, LineDriveFastballs, LineDriveBreakingBalls, LineDriveOffSpeed, LineDriveOther,
    FlyBallAllPitches, FlyBallFastballs, FlyBallBreakingBalls, FlyBallOffSpeed, FlyBallOther,
    FlareAllPitches, FlareFastballs, FlareBreakingBalls, FlareOffSpeed, FlareOther,
    PopUpAllPitches, PopUpFastballs, PopUpBreakingBalls, PopUpOffSpeed, PopUpOther,
    BuntsAllPitches, BuntsFastballs, BuntsBreakingBalls, BuntsOffSpeed, BuntsOther,
    OtherAllPitches, OtherFastballs, OtherBreakingBalls, OtherOffSpeed, OtherOther,
}
