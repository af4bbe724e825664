/*
 * Flags for what a report result groups by; PlayerPitchTypePitchResult sets the low three bits,
 * giving 7, and Total is 8.
 */
using Pelberia.Baseball.Model.Games;
namespace Pelberia.Baseball.Model.DataPanel;
[Flags]
public enum PlayerPitchTypeReportResult
{
    None = 0,

    Player = 0x01,
    PitchType = 0x02,
    PlayerPitchType = Player | PitchType,

    PitchResult = 0x04,
    PlayerPitchTypePitchResult = PlayerPitchType | PitchResult,

    Total = 0x08,
}
