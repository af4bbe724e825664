/*
 * Lists batted-ball field zones. It mixes side-specific zones with groupings such as AllInfield
 * (3) and AllOutfield (7), and ends with Foul at 9.
 */
namespace Pelberia.Baseball.Model.DataFilters
{
    /// <summary>
    /// Represents batted-ball field zones.
    /// </summary>
    public enum BipZoneOption : int
    {
        None = 0,
        InfieldLeftSide,
        InfieldRightSide,
        AllInfield,
        AllOutfieldLeft,
        AllOutfieldCenter,
        AllOutfieldRight,
        AllOutfield,
        AllHomeRuns,
        Foul
    }
}
