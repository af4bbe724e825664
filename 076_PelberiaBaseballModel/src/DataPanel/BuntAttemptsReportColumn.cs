/*
 * Names the bunt-attempts columns: None and Total, an Overall group of four, then eight groups of
 * five. Four of these groups are for sacrifice bunt attempts (all, normal, safety, suicide) and
 * four are for hit bunt attempts (all, standard, drag, push).
 */
namespace Pelberia.Baseball.Model.DataPanel;
public enum BuntAttemptsReportColumn
{
    None,
    Total,
    OverallShowingBunt, OverallOffer, OverallResult, OverallBIP,
    /// <summary>
    /// Sacrifice groups end in Success and Other, and hit groups end in Hit and Other. OverallBIP
    /// is 5, so SacrificeBuntAttemptAllShowingBunt, the first member here, is 6.
    /// </summary>
    SacrificeBuntAttemptAllShowingBunt, SacrificeBuntAttemptAllAttempt, SacrificeBuntAttemptAllBIP, SacrificeBuntAttemptAllSuccess, SacrificeBuntAttemptAllOther,
    SacrificeBuntAttemptNormalShowingBunt, SacrificeBuntAttemptNormalAttempt, SacrificeBuntAttemptNormalBIP, SacrificeBuntAttemptNormalSuccess, SacrificeBuntAttemptNormalOther,
    SacrificeBuntAttemptSafetyShowingBunt, SacrificeBuntAttemptSafetyAttempt, SacrificeBuntAttemptSafetyBIP, SacrificeBuntAttemptSafetySuccess, SacrificeBuntAttemptSafetyOther,
    SacrificeBuntAttemptSuicideShowingBunt, SacrificeBuntAttemptSuicideAttempt, SacrificeBuntAttemptSuicideBIP, SacrificeBuntAttemptSuicideSuccess, SacrificeBuntAttemptSuicideOther,
    HitBuntAttemptAllShowingBunt, HitBuntAttemptAllAttempt, HitBuntAttemptAllBIP, HitBuntAttemptAllHit, HitBuntAttemptAllOther,
    HitBuntAttemptStandardShowingBunt, HitBuntAttemptStandardAttempt, HitBuntAttemptStandardBIP, HitBuntAttemptStandardHit, HitBuntAttemptStandardOther,
    HitBuntAttemptDragShowingBunt, HitBuntAttemptDragAttempt, HitBuntAttemptDragBIP, HitBuntAttemptDragHit, HitBuntAttemptDragOther,
    HitBuntAttemptPushShowingBunt, HitBuntAttemptPushAttempt, HitBuntAttemptPushBIP, HitBuntAttemptPushHit, HitBuntAttemptPushOther,
}
