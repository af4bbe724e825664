/*
 * Independent boolean details of how a runner movement happened: rundown, no chance, no throw, bad
 * call and runner fall.
 */
namespace LanvaLix.Baseball.Consolidated.Source
{
    public class RunnerMovementHowAttributes
    {
        public bool Rundown { get; set; }
        public bool NoChance { get; set; }
        public bool NoThrow { get; set; }
        public bool BadCall { get; set; }
        public bool RunnerFall { get; set; }
    }
}
