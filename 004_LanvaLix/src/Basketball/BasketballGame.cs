/*
 * Stored basketball game record covering when and where it is played, its league, season,
 * competition and teams, the score, status, four logging phases and video state. Count and
 * timestamp pairs track how many play-by-plays, possessions and player boxscores exist and when
 * each set last changed. The SuppressMessage attribute only silences naming warnings for members
 * such as Phase1_5.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using LanvaLix.Sport;

namespace LanvaLix.Basketball {

    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public class BasketballGame : ApiEntity {
        public string Name { get; set; }

        /// <summary>
        /// Local and UTC dates are stored side by side with Timezone, and nothing here keeps them
        /// consistent, so writers must set all three together.
        /// </summary>
        public DateTime LocalDate { get; set; }

        public DateTime UtcDate { get; set; }

        public string Timezone { get; set; }

        public BasicMonikerRef Venue { get; set; }

        public MonikerRef League { get; set; }
        public BasicMonikerRef Season { get; set; }
        public BasicMonikerRef Competition { get; set; }

        public TeamRef HomeTeam { get; set; }
        public TeamRef AwayTeam { get; set; }

        public int HomeScore { get; set; }
        public int AwayScore { get; set; }

        public string Comment { get; set; }
        public BasketballGameStatus Status { get; set; }

        public BasketballLoggingPhase Phase0 { get; set; }
        public BasketballLoggingPhase Phase1 { get; set; }
        public BasketballLoggingPhase Phase1_5 { get; set; }
        public BasketballLoggingPhase Phase2 { get; set; }

        public VideoSource VideoSource { get; set; }

        public bool VideoUploaded { get; set; }

        public bool FullGameVideoAvailable { get; set; }

        public DocumentRef Court { get; set; }

        /// <summary>
        /// The counts are unsigned and cannot go negative, while the nullable Updated stamps may
        /// hold no time at all.
        /// </summary>
        public uint PlayByPlaysCount { get; set; }
        public DateTime? PlayByPlaysUpdated { get; set; }

        public uint UnattachedPlayByPlaysCount { get; set; }
        public uint PossessionsCount { get; set; }
        public DateTime? PossessionsUpdated { get; set; }
        public uint PossessionsWithLineupsCount { get; set; }
        public uint PlayerBoxscoresCount { get; set; }
        public DateTime? PlayerBoxscoresUpdated { get; set; }

        /// <summary>
        /// The V1 and V2 game-equivalent figures are separate nullable values, and null means no
        /// value was set.
        /// </summary>
        public double? FeedEventGameEquivalentV1 { get; set; }
        public double? FeedEventGameEquivalentV2 { get; set; }

        public uint FeedEventsCount { get; set; }
    }

}
