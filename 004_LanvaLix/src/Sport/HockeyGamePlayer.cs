using LanvaLix;

namespace LanvaLix.Sport
{
    /// <summary>
    ///     A hockey team player.
    /// </summary>
    public class HockeyGamePlayer : GamePlayer<HockeyPlayer>
    {
        /// <summary>
        ///     The jersey number of the player.
        /// </summary>
        public int Number { get; set; }

        /// <summary>
        ///     The player's position.
        /// </summary>
        public MonikerRef Position { get; set; }

        /// <summary>
        ///     Indicates whether or not the player was a starter.
        /// </summary>
        public bool Starter { get; set; }

        /// <summary>
        ///     The player's status, such as "Active" or "Injured-with-undetermined-ETA".
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        ///     Captain indicator "A" or "C" as used in the announcements. Null if not this player has not
        ///     Captain or Assistant Captain designation.
        /// </summary>
        public string Captain { get; set; }


    }
}
