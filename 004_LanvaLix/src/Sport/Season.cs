/*
 * Describes a sport-bound season with a name, description, default flag, league, sport, and ids
 * from external sources.
 */
using System.Collections.Generic;

namespace LanvaLix.Sport
{
  public class Season : ApiEntity, ISportBound
  {
    public string Name { get; set; }
    public string Description { get; set; }
    public bool IsDefault { get; set; }
    public MonikerRef League { get; set; }
    public DocumentRef Sport { get; set; }
    public List<ExternalSourceId> ExternalSourceIds { get; set; }
  }

}
