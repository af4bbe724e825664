/*
 * Lists field zones by region: infield, outfield, foul territory, foul lines, home plate and
 * home-run areas, numbered implicitly from Unknown at 0.
 */
namespace LanvaLix.Baseball.Consolidated.Source;

public enum FieldZone
{
    Unknown = 0,
    InfieldLeft,
    InfieldCenter,
    InfieldRight,
    OutfieldLeft,
    OutfieldLeftCenter,
    OutfieldCenter,
    OutfieldRightCenter,
    OutfieldRight,
    FoulTerritoryInfieldLeft,
    FoulTerritoryInfieldRight,
    FoulTerritoryOutfieldLeft,
    FoulTerritoryOutfieldRight,
    InfieldLeftFoulLine,
    InfieldRightFoulLine,
    OutfieldLeftFoulLine,
    OutfieldRightFoulLine,
    HomePlate,
    /// <summary>
    /// The home-run zones start at implicit value 18, right after HomePlate at 17.
    /// </summary>
    HomeRunLeft,
    HomeRunLeftCenter,
    HomeRunCenter,
    HomeRunRightCenter,
    HomeRunRight,
    HomeRunLeftFoulLine,
    HomeRunRightFoulLine
}
