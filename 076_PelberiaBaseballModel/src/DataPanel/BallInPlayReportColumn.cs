/*
 * Lists the columns of the Ball In Play report in three groups: contact types (3 to 8), safe
 * results (BIPSafe 9 to BipSafeOther 17) and out results (BIPOut 18 to BipOutOther 24).
 */
namespace Pelberia.Baseball.Model.DataPanel
{
    /// <summary>
    /// Represents columns in the Ball In Play report.
    /// </summary>
    public enum BallInPlayReportColumn
    {
        None = 0,
        Pitches,
        BIP,
        GroundBall,
        LineDrive,
        FlyBall,
        Flare,
        PopUp,
        Bunt,
        BIPSafe,
        H,
        FirstB,
        SecondB,
        ThirdB,
        HR,
        ROE,
        FCSafe,
        BipSafeOther,
        BIPOut,
        Out,
        FCOut,
        SAC,
        SF,
        DoublePlay,
        BipOutOther
    }
}
