/*
 * Links a player to a game and a team as an API entity.
 */
namespace LanvaLix.Basketball
{
    public class GamePlayersEntry : ApiEntity
    {
        public Sport.PlayerRef Player { get; set; }
        
        public Sport.GameRef Game { get; set; }
        
        public Sport.TeamRef Team { get; set; }
    }
}
