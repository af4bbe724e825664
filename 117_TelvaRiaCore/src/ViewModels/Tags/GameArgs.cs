/*
 * Immutable carrier for a game's id together with its home and away teams, all set once by the
 * constructor.
 */
using TelvaRia.Model;
using TelvaRia.Model.Games;

namespace TelvaRia.Core.ViewModels.Tags
{
  public class GameArgs
  {
    public GameArgs(EntityId gameId, Team homeTeam, Team awayTeam)
    {
      GameId = gameId;
      HomeTeam = homeTeam;
      AwayTeam = awayTeam;
    }

    public EntityId GameId { get; }

    public Team HomeTeam { get; }

    public Team AwayTeam { get; }
  }
}
