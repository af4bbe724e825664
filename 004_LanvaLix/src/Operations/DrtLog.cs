/*
 * Records an action taken by a user in a sport, with metadata listing the affected games and a
 * result. PlayerRepairMetadata extends that metadata with a source and a target player.
 * GameTeamSwapStats counts the games, players, referees and events that were updated.
 */
namespace LanvaLix.Operations
{
    using System.Collections.Generic;
    using Sport;
    using Security;

    public class DrtLog : ApiEntity
    {
        public UserRef User { get; set; }
        public DocumentRef Sport { get; set; }
        public string Action { get; set; }
        public DrtLogMetadata ActionMetadata { get; set; }
    }
    
    public class DrtLogMetadata
    {
        public IList<string> Games { get; set; }
        public object Result { get; set; }
    }

    public class GameTeamSwapStats : ApiEntity
    {
        public int GamesUpdated { get; set; }
        
        public int GamePlayersUpdated { get; set; }

        public int GameReferresUpdated { get; set; }

        public int GameEventsUpdated { get; set; }
    }

    public class PlayerRepairMetadata : DrtLogMetadata
    {
        public Player SourcePlayer { get; set; }
        public Player TargetPlayer { get; set; }
    }
}
