/*
 * Links a player's offensive role to one season and one competition definition key.
 */
namespace LanvaLix.Basketball {
    public class BasketballPlayerSeasonRole {
        public string SeasonId { get; set; }

        public string CompetitionDefinitionKey { get; set; }

        public BasketballPlayerOffensiveRole OffensiveRole { get; set; }
    }
}
