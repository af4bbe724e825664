/*
 * Names the hitting-approach columns: None and Total, then eight groups of six, one per
 * ball-in-play type from Overall to Other. Each group gives all balls in play, then hard, medium,
 * soft, very soft and other contact. Groups start at 2 and step by 6, so GroundBallAllBIP is 8.
 */
namespace Pelberia.Baseball.Model.DataPanel;
public enum HittingApproachReportColumn
{
    None,
    Total,
    OverallAllBIP, OverallHardHit, OverallMediumHit, OverallSoftHit, OverallVerySoftHit, OverallOtherHit,
    GroundBallAllBIP, GroundBallHardHit, GroundBallMediumHit, GroundBallSoftHit, GroundBallVerySoftHit, GroundBallOtherHit,
    LineDriveAllBIP, LineDriveHardHit, LineDriveMediumHit, LineDriveSoftHit, LineDriveVerySoftHit, LineDriveOtherHit,
    FlyBallAllBIP, FlyBallHardHit, FlyBallMediumHit, FlyBallSoftHit, FlyBallVerySoftHit, FlyBallOtherHit,
    FlareAllBIP, FlareHardHit, FlareMediumHit, FlareSoftHit, FlareVerySoftHit, FlareOtherHit,
    PopUpAllBIP, PopUpHardHit, PopUpMediumHit, PopUpSoftHit, PopUpVerySoftHit, PopUpOtherHit,
    BuntsAllBIP, BuntsHardHit, BuntsMediumHit, BuntsSoftHit, BuntsVerySoftHit, BuntsOtherHit,
    OtherAllBIP, OtherHardHit, OtherMediumHit, OtherSoftHit, OtherVerySoftHit, OtherOtherHit,
}
