/*
 * Runners on first, second and third base; each entry may be null.
 */
namespace LanvaLix.Baseball.Consolidated.Source
{
    public class RunnerConfiguration
    {
        public LineupEntry? RunnerOn1b { get; set; }
        public LineupEntry? RunnerOn2b { get; set; }
        public LineupEntry? RunnerOn3b { get; set; }
    }
}
