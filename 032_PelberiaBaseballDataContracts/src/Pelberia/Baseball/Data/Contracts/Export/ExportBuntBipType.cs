/*
 * Bunt ball-in-play codes; SacrificeBunt (31) and SacrificeBuntDoublePlay (32) reuse
 * ExportBipResult's numbers.
 */
namespace Pelberia.Baseball.Data.Contracts.Export
{
  public enum ExportBuntBipType
  {
    Overall = -1,
    None = 0,
    Unknown = 1,
    Bunt = 2,
    BuntFlyBall = 3,
    BuntGroundBall = 4,
    BuntLineDrive = 5,
    BuntPopup = 6,
    SacrificeBunt = 31,
    SacrificeBuntDoublePlay = 32,
    BuntSacrifice = 10000
  }
}
