/*
 * Lists defensive positions for fielder filters. AsPitcher through AsRightFielder are 1 to 9, and
 * AsINF (10) and AsOF (11) group them.
 */
namespace Pelberia.Baseball.Model.DataFilters
{
    /// <summary>
    /// Represents defensive fielding positions.
    /// </summary>
    public enum FielderPositionFilterOption : int
    {
        None = 0,
        AsPitcher,
        AsCatcher,
        AsFirstBase,
        AsSecondBase,
        AsThirdBase,
        AsShortStop,
        AsLeftFielder,
        AsCenterFielder,
        AsRightFielder,
        AsINF,
        AsOF,
    }
}
