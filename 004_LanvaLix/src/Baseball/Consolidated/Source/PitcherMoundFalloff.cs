/*
 * Lists pitcher mound falloff sides: first base, center or third base, with Unknown at zero.
 */
namespace LanvaLix.Baseball.Consolidated.Source;

public enum PitcherMoundFalloff
{
    Unknown = 0,
    FirstBaseSide = 1,
    CenterOfMound = 2,
    ThirdBaseSide = 3
}
