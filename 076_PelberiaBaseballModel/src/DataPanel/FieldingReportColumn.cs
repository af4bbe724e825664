/*
 * Names the fielding columns: None and Total, then eight groups of twelve. There is one group per
 * ball type, from Overall through Bunt to Other, and each group starts with all fielding touches
 * and then lists out outcomes and safe outcomes.
 */
namespace Pelberia.Baseball.Model.DataPanel;
public enum FieldingReportColumn
{
    None,
    Total,
    /// <summary>
    /// In each group, BIPOut is followed by Out, Sacrifice, FCOut, DoubleOrTriplePlay and OtherOut.
    /// BIPSafe is followed by Hits, FCSafe, FieldingErrors and OtherSafe. Groups start at 2 and
    /// step by 12, so GroundBallAllFieldingTouches is 14 and OtherOtherSafe, the last member, is
    /// 97.
    /// </summary>
    OverallAllFieldingTouches, OverallBIPOut, OverallOut, OverallSacrifice, OverallFCOut, OverallDoubleOrTriplePlay, OverallOtherOut, OverallBIPSafe, OverallHits, OverallFCSafe, OverallFieldingErrors, OverallOtherSafe,
    GroundBallAllFieldingTouches, GroundBallBIPOut, GroundBallOut, GroundBallSacrifice, GroundBallFCOut, GroundBallDoubleOrTriplePlay, GroundBallOtherOut, GroundBallBIPSafe, GroundBallHits, GroundBallFCSafe, GroundBallFieldingErrors, GroundBallOtherSafe,
    LineDriveAllFieldingTouches, LineDriveBIPOut, LineDriveOut, LineDriveSacrifice, LineDriveFCOut, LineDriveDoubleOrTriplePlay, LineDriveOtherOut, LineDriveBIPSafe, LineDriveHits, LineDriveFCSafe, LineDriveFieldingErrors, LineDriveOtherSafe,
    FlyBallAllFieldingTouches, FlyBallBIPOut, FlyBallOut, FlyBallSacrifice, FlyBallFCOut, FlyBallDoubleOrTriplePlay, FlyBallOtherOut, FlyBallBIPSafe, FlyBallHits, FlyBallFCSafe, FlyBallFieldingErrors, FlyBallOtherSafe,
    FlareAllFieldingTouches, FlareBIPOut, FlareOut, FlareSacrifice, FlareFCOut, FlareDoubleOrTriplePlay, FlareOtherOut, FlareBIPSafe, FlareHits, FlareFCSafe, FlareFieldingErrors, FlareOtherSafe,
    PopUpAllFieldingTouches, PopUpBIPOut, PopUpOut, PopUpSacrifice, PopUpFCOut, PopUpDoubleOrTriplePlay, PopUpOtherOut, PopUpBIPSafe, PopUpHits, PopUpFCSafe, PopUpFieldingErrors, PopUpOtherSafe,
    BuntAllFieldingTouches, BuntBIPOut, BuntOut, BuntSacrifice, BuntFCOut, BuntDoubleOrTriplePlay, BuntOtherOut, BuntBIPSafe, BuntHits, BuntFCSafe, BuntFieldingErrors, BuntOtherSafe,
    OtherAllFieldingTouches, OtherBIPOut, OtherOut, OtherSacrifice, OtherFCOut, OtherDoubleOrTriplePlay, OtherOtherOut, OtherBIPSafe, OtherHits, OtherFCSafe, OtherFieldingErrors, OtherOtherSafe,
}
