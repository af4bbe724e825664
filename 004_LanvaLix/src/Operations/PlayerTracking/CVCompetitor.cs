/*
 * A competitor id with a score that may be null.
 */
namespace LanvaLix.Operations.PlayerTracking
{
    public struct CVCompetitor(string id, int? score)
    {
        public string Id { get; set; } = id;
        public int? Score { get; set; } = score;
    }
}
