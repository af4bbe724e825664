/*
 * Flags for an at-bat event's disabled states; the two flags can be combined to give 6.
 */
namespace Pelberia.Baseball.Model.MultiGame;
[Flags]
public enum AtBatEventDisabledState
{
    None = 0,
    VisualFilter = 0b0010,
    MultigameStats = 0b0100,
}
