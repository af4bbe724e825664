/*
 * Lightweight reference to a competition definition that carries only its key and its name.
 */
namespace LanvaLix.Basketball {
    public class BasketballCompetitionDefinitionRef {
        public string CompetitionKey { get; set; }
        public string Name { get; set; }
    }
}
