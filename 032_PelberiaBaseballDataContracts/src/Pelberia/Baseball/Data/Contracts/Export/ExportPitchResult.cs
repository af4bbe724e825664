/*
 * Pitch outcome codes; here Unknown is 6, not 1 as in the other export enums.
 */
namespace Pelberia.Baseball.Data.Contracts.Export
{
  public enum ExportPitchResult
  {
    Overall = -1,
    None = 0,
    Ball = 1,
    Foul = 2,
    Bip = 3,
    StrikeTaken = 4,
    StrikeSwinging = 5,
    Unknown = 6
  }
}
