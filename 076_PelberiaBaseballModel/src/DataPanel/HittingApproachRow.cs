/*
 * OVERALL is 0 and so is the default row; the other rows share names with the approach enums.
 */
using Pelberia.Baseball.Model.Games;
namespace Pelberia.Baseball.Model.DataPanel;
public enum HittingApproachRow
{
    OVERALL,

    Hands,
    Stride,
    LegKick,
    SwingType,
}
