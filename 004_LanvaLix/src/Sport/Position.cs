/*
 * Describes a playing position by name and abbreviation, linked to a position group, league and
 * sport.
 */
using LanvaLix.Sport;

namespace LanvaLix.Sport
{
  public class Position : ApiEntity
  {
    public string Name { get; set; }
    public string Abbreviation { get; set; }
    public MonikerRef PositionGroup { get; set; }
    public MonikerRef League { get; set; }
    public DocumentRef Sport { get; set; }
  }
}
