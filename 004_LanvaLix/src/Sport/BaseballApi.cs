/*
 * Declares the baseball and shared bat-and-ball data shapes: player profiles, per-game player
 * entries, umpires, rosters and play-by-play with string content. The generic bases take a player
 * type limited to BatballPlayer, so baseball and softball rosters share the same roster fields and
 * differ only in player type.
 */
namespace LanvaLix.Sport
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;

    /// <summary>
    /// Pairs a source with an at-bat role; bat-and-ball rosters hold a list of these.
    /// </summary>
    public class AtbatRefProperties
    {
        public Source Source { get; set; }

        public AtbatRole Role { get; set; }
    }

    /// <summary>
    /// Play-by-play whose per-entry content is a plain string.
    /// </summary>
    public class BaseballPlayByPlay : PlayByPlay<string>
    {
    }

    /// <summary>
    /// Repeats a player's handedness, number, batting order, position and substitution flags so an
    /// event can hold them by itself.
    /// </summary>
    public class BaseballEventPlayer : DocumentRef
    {
        public PlayerRef Player { get; set; }
        public LeftRight Bats { get; set; }
        public LeftRight Throws { get; set; }
        public int? Number { get; set; }
        public int BatOrder { get; set; }
        public MonikerRef Position { get; set; }
        public bool PinchHitter { get; set; }
        public bool PinchRunner { get; set; }
        public bool CourtesyRunner { get; set; }
    }

    public class BaseballGameUmpire : GamePlayer<Referee>
    {
        public Position Position { get; set; }
    }

    public abstract class BatballGamePlayer<TPlayer> : GamePlayer<TPlayer>
        where TPlayer : BatballPlayer
    {
        public BaseballLineupType Lineup { get; set; }

        /// <summary>
        /// Include tells Json.NET to write Number even when it holds its default value of null,
        /// rather than leave it out.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public int? Number { get; set; }
        public int BatOrder { get; set; }
        public MonikerRef Position { get; set; }
        public MonikerRef CustomPosition { get; set; }
        public bool LoggerCreated { get; set; }
    }

    public class BaseballGamePlayer : BatballGamePlayer<BaseballPlayer>
    {
    }

    /// <summary>
    /// Batting and throwing sides shared by every bat-and-ball player type.
    /// </summary>
    public abstract class BatballPlayer : Player
    {
        public LeftRight Bats { get; set; }
        public LeftRight Throws { get; set; }
    }

    public class BaseballPlayer : BatballPlayer
    {
        public int MlbProfileId { get; set; }
        public string MlbProfileUrl { get; set; }
        public int PerfectGameProfileId { get; set; }
        public string PerfectGameProfileUrl { get; set; }
        public int PbrProfileId { get; set; }
        public string PbrProfileUrl { get; set; }
    }

    /// <summary>
    /// TPlayer is limited to bat-and-ball players, so the roster's player type always carries
    /// batting and throwing sides.
    /// </summary>
    public class BatballTeamRoster<TPlayer> : TeamRoster<TPlayer>
        where TPlayer : BatballPlayer
    {
        public List<AtbatRefProperties> AtbatRefsProperties { get; set; }

        public bool IsTemp { get; set; }

        public bool IsDeleted { get; set; }
    }

    public class BaseballTeamRoster : BatballTeamRoster<BaseballPlayer>
    {
    }

    /// <summary>
    /// Obsolete makes the compiler warn at each use, while the type stays available to existing
    /// callers.
    /// </summary>
    [Obsolete("Don't use in new code." + 
              "There is no softball db model anymore " +
              "but keeping the softball classes.")]
    public class SoftballTeamRoster : BatballTeamRoster<SoftballPlayer>
    {
    }
}
