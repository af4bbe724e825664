/*
 * Hand positions for the hitting-approach report; Unknown is 0, so it is the default.
 */
namespace Pelberia.Baseball.Model.DataPanel;
public enum HittingApproachHands
{
    Unknown,
    Normal,
    ChokedUp,
    ShowingBunt,
    OnKnob,
}
