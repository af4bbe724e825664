/*
 * Defines shot type codes and a filter entry that wraps one of them. Unlike the other
 * SynergyDataFilterEntity subclasses here, ShotType has no parameterless constructor, so a code
 * must be supplied.
 */
namespace TelvaRia.Model.Legacy.DataFilters.Persistance
{
    public enum FiltrationShottype
    {
        HookShot = 406,
        TipShot = 423,
        Layup = 424,
        DrivingLayup = 425,
        Dunk = 427,
        Jumper = 428,
        RunningJumper = 429,
        FloaterRunner = 430,
        AnyType = 466
    }

    public class ShotType : SynergyDataFilterEntity
    {
        public FiltrationShottype FiltrationShotType { get; set; }
        public ShotType(FiltrationShottype shottype)
        {
            FiltrationShotType = shottype;
        }
    }
}
