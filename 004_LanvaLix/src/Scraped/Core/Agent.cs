/*
 * Describes an agent as a plain data record: its own agent id and name, its league and team
 * references, entity type, an optional default flag, description, sport, agent type and the names
 * of its secret environment variables.
 */
using System.Collections.Generic;

namespace LanvaLix.Scraped.Core
{
  public class Agent : ApiEntity
  {
    public string AgentId { get; set; }

    public string Name { get; set; }

    public List<MonikerRef> Leagues { get; set; }

    public List<MonikerRef> Teams { get; set; }

    public string EntityType { get; set; }

    public bool? IsDefault { get; set; }

    public string Description { get; set; }

    public DocumentRef Sport { get; set; }

    public AgentType Type { get; set; }

    public List<string> SecretEnvironmentVariables { get; set; }

  }
}
