
/*
 * Groups pitch location by distance from the zone; Unknown is 0.
 */
namespace Pelberia.Baseball.Model.Games
{
    public enum PitchZoneGroup
    {
        Unknown,
        InZone,
        OneBallOffZone,
        OutOfZone
    }
}
