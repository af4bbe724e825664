/*
 * Lists the basic-stats columns in blocks by prefix. Pitches comes first with counting and rate
 * stats, then pitch type, pitch result and ball-in-play blocks, which are mostly total and
 * percentage pairs.
 */
namespace Pelberia.Baseball.Model.DataPanel;


public enum BasicStatsReportColumn
{
    /// <summary>
    /// There is no None member, so Pitches is 0 and is the default value of the type.
    /// </summary>
    Pitches,
    PitchesG, PitchesPabf, PitchesAb, PitchesBip, PitchesR, PitchesH, PitchesFirstB, PitchesSecondB, PitchesThirdB, PitchesHr, PitchesRbi, PitchesRoe, PitchesBb, PitchesIbb, PitchesK, PitchesHbp, PitchesSh, PitchesSf, PitchesAvg, PitchesObp, PitchesSlg, PitchesOps,
    PitchTypeTotal, PitchTypePct, PitchTypeBall, PitchTypeBallPct, PitchTypeStrike, PitchTypeStrikePct, PitchTypeSwing, PitchTypeSwingPct, PitchTypeMiss, PitchTypeMissPct, PitchTypeChase, PitchTypeChasePct,
    PitchResultTotal, PitchResultPct,
    BipTypeTotal, BipTypePct,
    BuntBipTypeTotal, BuntBipTypePct,
    BipResultTotal, BipResultPct,
    NonBipResultTotal, NonBipResultPct,
}
