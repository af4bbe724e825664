/*
 * Competition definition described by its kind, its key, a display name, a public flag and a sort
 * order.
 */
namespace LanvaLix.Basketball {

    public class BasketballCompetitionDefinition {
        public CompetitionDefinitionType DefinitionType { get; set; }
        public string CompetitionKey { get; set; }
        public string Name { get; set; }
        public bool IsPublic { get; set; }
        public int OrderNo { get; set; }
    }
}
