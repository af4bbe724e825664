/*
 * Leg-kick kinds; Unknown is 0, so None (1) is a distinct choice, not the default.
 */
namespace Pelberia.Baseball.Model.DataPanel;
public enum HittingApproachLegKick
{
    Unknown,
    None,
    SmallStep,
    Step,
    HighStep,
    HeelRaise,
    ToeTap,
}
