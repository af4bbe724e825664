/*
 * Results of plate appearances with no ball in play; each reuses ExportBipResult's code except
 * BatterOutOfBox (50) and Interference (10000).
 */
namespace Pelberia.Baseball.Data.Contracts.Export
{
  public enum ExportNonBipResult
  {
    Overall = -1,
    None = 0,
    Unknown = 1,
    BatterInterference = 2,
    CatcherInterference = 8,
    FanInterference = 11,
    Strikeout = 36,
    Walk = 40,
    IntentionalWalk = 24,
    HitByPitch = 22,
    StrikeoutDoublePlay = 37,
    BatterOutOfBox = 50,

    Interference = 10000
  }
}
