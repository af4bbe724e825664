/*
 * A player's id, name, jersey text and a team index that may be null.
 */
namespace LanvaLix.Operations.PlayerTracking
{
    public class CVPlayer
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Jersey { get; set; }
        public int? TeamIndex { get; set; }
    }
}
