/*
 * Plate-appearance columns: totals, then ball-in-play and non-ball-in-play outcomes in safe and
 * out groups, each group led by a Total. After these come batting stats, rates and per-pitch
 * outcome counts.
 */
namespace Pelberia.Baseball.Model.DataPanel;
public enum PlateAppearanceReportColumn
{
    None,
    TotalPitches, PlateAppearance, BattersFaced,
    BIP, NonBIP,
    BIPSafeTotal, BIPSafeHits, BIPSafeFirstB, BIPSafeSecondB, BIPSafeThirdB, BIPSafeHR, BIPSafeROE, BIPSafeFCSafe, BIPSafeOther,
    BIPOutTotal, BIPOutOut, BIPOutFCout, BIPOutSac, BIPOutSF, BIPOutOther,
    NonBIPSafeTotal, NonBIPSafeBB, NonBIPSafeHBP, NonBIPSafeOther,
    NonBIPOutTotal, NonBIPOutSO, NonBIPOutOther,
    AB, G, RBI, R, IBB, K, SH, AVG, OBP, SLG, OPS,
    Chase, Contact,
    Error, FieldersChoice, FlyOut, Fouls, GroundOut, LineOut, Miss, PopOut, Swing, SwingAndMiss,
}
