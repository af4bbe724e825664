/*
 * Pickoff rows: overall attempts with pickoffs and errors, then the same three rows for each base.
 */
namespace Pelberia.Baseball.Model.DataPanel;
public enum PickoffAttemptRow
{
    OverallPOA,

    Pickoffs, POError,

    POAFirstBase, Pickoffs1, POError1,

    POASecondBase, Pickoffs2, POError2,

    POAThirdBase, Pickoffs3, POError3,
}
