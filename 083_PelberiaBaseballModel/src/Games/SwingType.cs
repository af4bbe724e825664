
/*
 * Names the kind of swing or bunt; Unknown is the zero default.
 */
namespace Pelberia.Baseball.Model.Games
{
    public enum SwingType
    {
        Unknown,
        Full,
        ExcuseMe,
        Slap,
        FakeBunt,
        Protection,
        CheckSwing,
        StandardBunt
    }
}
