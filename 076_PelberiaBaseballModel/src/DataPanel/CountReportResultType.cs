/*
 * Flags for what a count result groups by; PlayerPitchType sets both low bits, giving 3.
 */
using Pelberia.Baseball.Model.Games;
namespace Pelberia.Baseball.Model.DataPanel;
[Flags]
public enum CountReportResultType
{
    None = 0,

    Player = 0x01,
    PitchType = 0x02,
    PlayerPitchType = Player | PitchType,

    Total = 0x04,
}
