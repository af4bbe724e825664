/*
 * Swing kinds for the hitting approach; Unknown is 0, so it is the default.
 */
namespace Pelberia.Baseball.Model.DataPanel;
public enum HittingApproachSwingType
{
    Unknown,
    Full,
    ExcuseMe,
    Slap,
    FakeBunt,
    Protection,
    CheckSwing,
    StandardBunt,
}
