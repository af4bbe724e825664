/*
 * Describes a sport-bound venue with its name, location, time zone, an optional installation flag,
 * historic names, a numeric Ids value and external source ids.
 */
using System.Collections.Generic;

namespace LanvaLix.Sport
{
  public class Venue : ApiEntity, ISportBound
  {
    public string Name { get; set; }
    public string Location { get; set; }
    public string TimeZone { get; set; }
    public DocumentRef Sport { get; set; }
    public bool? BralavanInstalled { get; set; }
    public List<HistoricName> HistoricNames { get; set; }
    public uint Ids { get; set; }
    public List<ExternalSourceId> ExternalSourceIds { get; set; }
  }
}
