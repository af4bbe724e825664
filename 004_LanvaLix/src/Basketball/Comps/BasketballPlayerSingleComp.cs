/*
 * One comparable player in a comps result, identified by player, league and season, with the score
 * used for ordering and a rank.
 */
namespace LanvaLix.Basketball.Comps
{
    public class BasketballPlayerSingleComp
    {
        public BasicMonikerRef Player { get; set; }

        public BasicMonikerRef League { get; set; }

        public BasicMonikerRef Season { get; set; }

        public double Score { get; set; }

        /// <summary>
        /// Only set within the computation
        /// </summary>
        public int Rank { get; set; }
    }
}
