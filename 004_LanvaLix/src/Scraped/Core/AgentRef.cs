/*
 * Holds a lighter reference to an agent, and an implicit conversion builds one from a full Agent
 * document, so an Agent can be assigned wherever an AgentRef is expected, as ScrapingRequest.Agent
 * is.
 */
using System.Collections.Generic;

namespace LanvaLix.Scraped.Core
{
  public class AgentRef : BasicMonikerRef
  {
    public AgentRef() { }

    public AgentRef(string id)
    {
      Id = id;
    }

    public string AgentId { get; set; }

    public List<MonikerRef> Leagues { get; set; }

    public string EntityType { get; set; }

    public AgentType Type { get; set; }

    /// <summary>
    /// Creates an instance of AgentRef using Agent document
    /// </summary>
    public static implicit operator AgentRef(Agent document)
    {
      // A null Agent converts to a null reference instead of throwing, so optional agents pass
      // through assignments unchanged.
      if (document == null)
      {
        return null;
      }

      // Only Id, AgentId, Name, Leagues, EntityType and Type are carried over. Teams, IsDefault,
      // Description, Sport and SecretEnvironmentVariables are dropped, and the new ref holds the
      // same Leagues list object as the Agent.
      return new AgentRef
      {
        Id = document.Id,
        AgentId = document.AgentId,
        Name = document.Name,
        Leagues = document.Leagues,
        EntityType = document.EntityType,
        Type = document.Type
      };
    }

    public override string ToString()
    {
      return $"id: {Id}, agentId: {AgentId}, name: {Name}, type: {Type}";
    }
  }
}
