/*
 * Player off-ball screen rankings with no members beyond the base.
 */
using Newtonsoft.Json;

namespace LanvaLix.Basketball
{
    public class PlayerOffballScreenRankings : OffballScreenRankings
    {
    }
}
