/*
 * Team is 0 and Player1 to Player12 follow as 1 to 12.
 */
namespace HeatMap.Model.Entities
{
    public enum CourtZoneStatRangeType
    {
        Team = 0,
        Player1,
        Player2,
        Player3,
        Player4,
        Player5,
        Player6,
        Player7,
        Player8,
        Player9,
        Player10,
        Player11,
        Player12
    }
}
