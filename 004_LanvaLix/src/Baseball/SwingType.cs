/*
 * Lists swing styles, numbered implicitly from Unknown 0 to StandardBunt 7.
 */
namespace LanvaLix.Baseball;

public enum SwingType
{
    Unknown = 0,
    Full,
    ExcuseMe,
    Slap,
    FakeBunt,
    Protection,
    CheckSwing,
    StandardBunt
}
