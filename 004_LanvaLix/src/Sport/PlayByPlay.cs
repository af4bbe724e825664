/*
 * Defines box score and play-by-play records for a game. Boxscore<T> adds a typed player list to
 * the shared score and source fields, and PlayByPlay<ContentType> adds a list of entries whose
 * content type each sport picks, as baseball does with strings.
 */
namespace LanvaLix.Sport
{
    using System;
    using System.Collections.Generic;

    public class Boxscore : ApiEntity
    {
        public BasicMonikerRef Sport { get; set; }
        public GameRef Game { get; set; }
        public int AwayScore { get; set; }
        public int HomeScore { get; set; }
        public Source Source { get; set; }
        public string SourceUrl { get; set; }
    }

    /// <summary>
    /// T is limited to per-player box score types, so each sport supplies its own player stat
    /// shape.
    /// </summary>
    public class Boxscore<T> : Boxscore
        where T : PlayerGameBoxscore
    {
        public List<T> Players { get; set; }
    }

    public class CorePlayByPlay : ApiEntity
    {
        public Game Game { get; set; }
        public string SourceUrl { get; set; }
    }

    public class PlayByPlay<ContentType> : CorePlayByPlay
    {
        public List<PlayByPlayContent<ContentType>> PbpContent { get; set; }
    }

    /// <summary>
    /// Each entry carries its team with an IsHome flag, an order number, a game segment and an
    /// optional timestamp.
    /// </summary>
    public class PlayByPlayContent<ContentType>
    {
        public MonikerRef Team { get; set; }
        public bool IsHome { get; set; }
        public int Order { get; set; }
        public TimeSpan? EventTimestamp { get; set; }

        public ContentType Content { get; set; }

        public int GameSegment { get; set; }
    }
}
