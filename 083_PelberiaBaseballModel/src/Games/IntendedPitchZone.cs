/*
 * Names where a pitch was meant to go; InZone is first, so an unset value reads as in zone.
 */
namespace Pelberia.Baseball.Model.Games
{
    public enum IntendedPitchZone
    {
        InZone,
        Up,
        Down,
        ArmSide,
        GloveSide,
        UpAndArmSide,
        UpAndGloveSide,
        DownAndArmSide,
        DownAndGloveSide
    }
}
