/*
 * Batted-ball type codes: 7 to 11, plus Bunt at 10000.
 */
namespace Pelberia.Baseball.Data.Contracts.Export
{
  public enum ExportBipType
  {
    Overall = -1,
    None = 0,
    Unknown = 1,
    FlyBall = 7,
    GroundBall = 8,
    LineDrive = 9,
    Popup = 10,
    Flare = 11,
    Bunt = 10000
  }
}
