/*
 * Throwing columns: None and Total, then four groups of six: overall, ball in play safe, ball in
 * play outs and ball-in-play throwing errors. Each group gives all throws, then throws to first,
 * second, third, home and cutoff.
 */
namespace Pelberia.Baseball.Model.DataPanel;
public enum ThrowingReportColumn
{
    None,
    Total,
    OverallAllThrows, OverallToFirstBase, OverallToSecondBase, OverallToThirdBase, OverallToHome, OverallToCutoff,
    BIPSafeAllThrows, BIPSafeToFirstBase, BIPSafeToSecondBase, BIPSafeToThirdBase, BIPSafeToHome, BIPSafeToCutoff,
    BIPOutsAllThrows, BIPOutsToFirstBase, BIPOutsToSecondBase, BIPOutsToThirdBase, BIPOutsToHome, BIPOutsToCutoff,
    BIPThrowingErrorAllThrows, BIPThrowingErrorToFirstBase, BIPThrowingErrorToSecondBase, BIPThrowingErrorToThirdBase, BIPThrowingErrorToHome, BIPThrowingErrorToCutoff,
}
