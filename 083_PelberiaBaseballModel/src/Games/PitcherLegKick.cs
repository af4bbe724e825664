
/*
 * Names the pitcher's leg action; Unknown is the zero default.
 */
namespace Pelberia.Baseball.Model.Games
{
    public enum PitcherLegKick
    {
        Unknown,
        LegKick,
        SideStep
    }
}
