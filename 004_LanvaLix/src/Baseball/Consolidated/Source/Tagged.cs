/*
 * Tag outcome type and the tagged runner's Id, which may be null.
 */
namespace LanvaLix.Baseball.Consolidated.Source
{
    public class Tagged
    {
        public string? RunnerId { get; set; }
        public TaggedType Type { get; set; }
    }
}
