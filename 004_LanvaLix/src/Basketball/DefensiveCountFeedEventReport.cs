/*
 * Carries unsigned defensive counts on top of the keys inherited from FeedEventReport: chances,
 * help kinds, deflections, charges, rotations, forced turnovers, blocks, closeout kinds and
 * stopped plays by type.
 */
namespace LanvaLix.Basketball
{
    /// <summary>
    /// Each instance pairs these counters with the inherited season, team, player, competition and
    /// game keys. Every counter is a uint, so it cannot go below zero.
    /// </summary>
    public class DefensiveCountFeedEventReport : FeedEventReport
    {
        public uint TotalChances { get; set; }

        public uint HelpedByStunting { get; set; }

        public uint HelpedByTrapping { get; set; }

        public uint HelpedByDigging { get; set; }

        public uint HelpedByLoadingUp { get; set; }

        public uint HelpedByZoningUp { get; set; }

        public uint Deflections { get; set; }

        public uint ChargesDrawn { get; set;}

        public uint Rotations { get; set; }

        public uint LiveBallTurnoversForced { get; set; }

        public uint DeadBallTurnovers { get; set; }

        public uint Blocks { get; set; }

        public uint FullCloseouts { get; set; }

        public uint FlyByCloseouts { get; set; }

        public uint FullAndFlyByCloseouts { get; set; }

        public uint StoppedDrive { get; set; }

        public uint StoppedPick { get; set; }

        public uint StoppedIsolation { get; set; }

        public uint StoppedPost { get; set; }
    }
}
