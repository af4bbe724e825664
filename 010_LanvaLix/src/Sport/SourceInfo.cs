/*
 * Records where an entity came from: its source id and source team.
 */
namespace LanvaLix.Sport
{
    public class SourceInfo
    {
        public string SourceTeamId { get; set; }
        public string SourceTeamName { get; set; }
        public string SourceId { get; set; }
    }
}
