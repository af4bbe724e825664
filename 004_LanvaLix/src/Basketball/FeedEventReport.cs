/*
 * Shared keys for every feed event report: season, team, player, competition, game, optional
 * period and games played.
 */
using LanvaLix.Sport;

namespace LanvaLix.Basketball
{
    /// <summary>
    /// Abstract, so only derived report types can be created; they add their counters to these
    /// keys.
    /// </summary>
    public abstract class FeedEventReport
    {
        public uint Idd { get; set; }

        public BasicMonikerRef Season { get; set; }

        public MonikerRef Team { get; set; }

        public BasicMonikerRef Player { get; set; }

        public BasicMonikerRef Competition { get; set; }

        public GameRef Game { get; set; }

        /// <summary>
        /// For internal use only. Do not use.
        /// </summary>
        public uint? Period { get; set; }

        public uint GamesPlayed { get; set; }

    }
}
