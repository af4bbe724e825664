using System;
using System.Collections.Generic;
using LanvaLix.Sport;

 namespace LanvaLix.Basketball
{
    public class BlockFeedPossessionEvent : FeedPossessionEvent
    {
        public uint? PbpNbaId { get; set; }

        /// <summary>
        /// Coordinates are held as a raw array with no fixed length enforced here.
        /// </summary>
        public double[] Location { get; set; }

        public string BlockerId { get; set; }

        public string ShooterId { get; set; }

        public bool Recovered { get; set; }
    }
    
    public class ChanceFeedPossessionEvent : FeedPossessionEvent
    {
        public uint? OutcomePbpNbaId { get; set; }

        public uint PtsScored { get; set; }

        public bool ShortShotClock { get; set; }

        public string Category { get; set; }

        public string LoggedPlayType { get; set; }

        /// <summary>
        /// A nullable bool keeps "unknown" apart from false. Do not treat null as false when
        /// counting.
        /// </summary>
        public bool? AfterTimeout { get; set; }

        public string ChanceUserId { get; set; }

        public string ChanceCreatorId { get; set; }

        public string StartType { get; set; }

        public string EndType { get; set; }

        public bool? Zone { get; set; }

        public string[] Outcomes { get; set; }

        public bool? Press { get; set; }

        /// <summary>
        /// Non-nullable, so a payload that omits it reads as false.
        /// </summary>
        public bool Valid { get; set; }

        /// <summary>
        /// TimeSpan offsets, unlike the frame and clock numbers in the base class.
        /// </summary>
        public TimeSpan? StartTimestamp { get; set; }

        public TimeSpan? EndTimestamp { get; set; }

        /// <summary>
        /// In summer league 2024 we started grabbing flybys after SA. 
        /// This is a bonus event we don't want to count against defense
        /// so we added this flag to indicate an odd foul event.
        /// </summary>
        public string FoulAfterEndingEvent { get; set; }

        /// <summary>
        /// Indicates whether this chance was synthesized from possessions/touches
        /// rather than tracked on live video
        /// </summary>
        public bool SyntheticChance { get; set; }
    }
    
    public class CutFeedPossessionEvent : FeedPossessionEvent
    {
        public bool Direct { get; set; }

        public string CutType { get; set; }

        public string CutterId { get; set; }
    }
    
    /// <summary>
    /// Base for every tracked event type. The clock pairs are nullable because an event may lack
    /// frame, wall-clock or game-clock data.
    /// </summary>
    public class FeedPossessionEvent
    {
        public string Id { get; set; }

        public string ChanceId { get; set; }

        public string ClipId { get; set; }

        public string TouchId { get; set; }

        public string GameId { get; set; }

        public string OffTeamId { get; set; }

        public string DefTeamId { get; set; }

        /// <summary>
        /// Signed here but uint? in FeedEventReport, so copying between them needs a conversion.
        /// </summary>
        public int Period { get; set; }

        public string EventType { get; set; }

        public uint? StartFrame { get; set; }

        /// <summary>
        /// Wall clock is unsigned 64-bit, so a signed long would need a cast.
        /// </summary>
        public ulong? StartWallClock { get; set; }

        public double? StartGameClock { get; set; }

        public uint? EndFrame { get; set; }

        public ulong? EndWallClock { get; set; }

        public double? EndGameClock { get; set; }

        public uint HomeStartScore { get; set; }

        public uint AwayStartScore { get; set; }

        public string[] DefPlayerIds { get; set; }

        public string[] OffPlayerIds { get; set; }

        public int LoggedGameClock { get; set; }
    }

    /// <summary>
    /// Groups events by type for one game. Any list may be null when the response omits it, so
    /// check before iterating.
    /// </summary>
    public class FeedPossessionEventsResult
    {
        public List<ChanceFeedPossessionEvent> Chances { get; set; }

        public List<TouchFeedPossessionEvent> Touches { get; set; }

        public List<ShotFeedPossessionEvent> Shots { get; set; }

        public List<BlockFeedPossessionEvent> Blocks { get; set; }

        public List<FoulFeedPossessionEvent> Fouls { get; set; }

        public List<FreeThrowFeedPossessionEvent> FreeThrows { get; set; }

        public List<TurnoverFeedPossessionEvent> Turnovers { get; set; }
        
        public List<PostFeedPossessionEvent> Posts { get; set; }
        
        public List<IsolationFeedPossessionEvent> Isolations { get; set; }

        public List<PickFeedPossessionEvent> Picks { get; set; }

        public List<ReboundFeedPossessionEvent> Rebounds { get; set; }

        public List<CutFeedPossessionEvent> Cuts { get; set; }

        public List<OffBallScreenFeedPossessionEvent> OffBallScreens { get; set; }

        public List<HandoffFeedPossessionEvent> Handoffs { get; set; }

        public GameRef Game { get; set; }
    }

    public class FoulFeedPossessionEvent : FeedPossessionEvent
    {
        /// <summary>
        /// PBP NBA id for x-out.
        /// </summary>
        public uint? PbpNbaId { get; set; }

        /// <summary>
        /// Fouled player id of the track touch.
        /// </summary>
        public string FouledId { get; set; }

        /// <summary>
        /// Fouler player id of the track touch.
        /// </summary>
        public string FoulerId { get; set; }

        /// <summary>
        /// If fouler wad shooting.
        /// </summary>
        public bool Shooting { get; set; }

        /// <summary>
        /// If it was an offensive foul for logger - for internal use.
        /// </summary>
        public bool LoggedOffensive { get; set; }

        /// <summary>
        /// Is it a Technical foul.
        /// </summary>
        public bool Technical { get; set; }

        /// <summary>
        /// If the foul was committed off the ball.
        /// </summary>
        public bool Bonus { get; set; }

        /// <summary>
        /// В данный момент не считается и не выводится, так что лучше не использовать
        /// </summary>
        public int FreeThrowCount { get; set; }
    }

    public class FreeThrowFeedPossessionEvent : FeedPossessionEvent
    {
        /// <summary>
        /// Id of the team shooting FG
        /// </summary>
        public string OwnTeamId { get; set; }

        /// <summary>
        /// Id of the team not shooting FG
        /// </summary>
        public string OppTeamId { get; set; }

        /// <summary>
        /// PlayerId of who took the shot
        /// </summary>
        public string ShooterId { get; set; }

        /// <summary>
        /// Outcome of the free throw
        /// </summary>
        public bool Outcome { get; set; }

        /// <summary>
        /// The place in TOTAL of a free throw in the FTseries
        /// </summary>
        public int SeqNum { get; set; }

        /// <summary>
        /// Length ot the free throw sequence
        /// </summary>
        public int SeqTotal { get; set; }

        /// <summary>
        /// Reference to the drive
        /// </summary>
        public string FoulId { get; set; }
    }

    public class HandoffFeedPossessionEvent : FeedPossessionEvent
    {
        public bool Direct { get; set; }

        public string LoggedLocationType { get; set; }

        public string LoggedPasserSpeed { get; set; }

        public string RecId { get; set; }

        public string RecDefId { get; set; }
    }

    public class IsolationFeedPossessionEvent : FeedPossessionEvent
    {
        public bool Direct { get; set; }

        public string BallHandlerId { get; set; }

        public string BallHandlerDefId { get; set; }

        /// <summary>
        /// Region on the court, where the isolation was started.
        /// <para>
        /// Possible values:
        /// <list type="Bullet">
        /// <item>LowWing</item>
        /// <item>HighWing</item>
        /// <item>Top</item>
        /// </list>
        /// </para>
        /// </summary>
        public string Region { get; set; }
        
        /// <summary>
        /// Direction of the movement during isolation
        /// <para>
        /// Possible values:
        /// <list type="Bullet">
        /// <item>Left</item>
        /// <item>Right</item>
        /// <item>SideFromBaseline</item>
        /// <item>SideFromMiddle</item>
        /// <item>Stay</item>
        /// <item>Up</item>
        /// <item>Down</item>
        /// <item>DownUp</item>
        /// <item>UpDown</item>
        /// <item>LeftRight</item>
        /// <item>RightLeft</item>
        /// <item>TBD</item>
        /// </list>
        /// </para>
        /// </summary>
        public string Direction { get; set; }
        
        /// <summary>
        /// Free-form strings. No value set is defined in this type.
        /// </summary>
        public string[] BhrOutcomes { get; set; }
    }

    public class OffBallScreenFeedPossessionEvent : FeedPossessionEvent
    {
        public bool Direct { get; set; }

        public string ScreenType { get; set; }

        public string CutterDirection { get; set; }

        public string CutterId { get; set; }

    }
    
    public class PickFeedPossessionEvent : FeedPossessionEvent
    {
        public bool Direct { get; set; }

        public string BallHandlerId { get; set; }

        public string BallHandlerDefId { get; set; }

        public string ScreenerId { get; set; }

        public string LoggedLocation { get; set; }

        public string TakeReject { get; set; }

        public string Direction { get; set; }

        public string SetSlip { get; set; }

        public string RollPop { get; set; }

        /// <summary>
        /// Trap is a plain bool, so a missing value reads as no trap.
        /// </summary>
        public bool Trap { get; set; }
    }
    public class PostFeedPossessionEvent : FeedPossessionEvent
    {
        public bool Direct { get; set; }

        public string BallHandlerId { get; set; }

        public string BallHandlerDefId { get; set; }

        /// <summary>
        /// <para>
        /// Possible values:
        /// <list type="Bullet">
        /// <item>DownSteep</item>
        /// <item>DownRight</item>
        /// <item>Down</item>
        /// <item>DownLeft</item>
        /// <item>UpSteep</item>
        /// <item>UpRight</item>
        /// <item>Up</item>
        /// <item>UpLeft</item>
        /// <item>Double</item>
        /// <item>TBD</item>
        /// <item>Stay</item>
        /// <item>OutsideArc</item>
        /// </list>
        /// </para>
        /// </summary>
        public string Section { get; set; }
        
        public string PostType { get; set; }
        
        public string PostMove { get; set; }
        
        public string[] BhrOutcomes { get; set; }

        public bool HardDouble { get; set; }
    }
    public class ReboundFeedPossessionEvent : FeedPossessionEvent
    {
        /// <summary>
        /// Was that a defensive rebound
        /// </summary>
        public bool Defensive { get; set; }

        /// <summary>
        /// FG rebound, as is should always be
        /// </summary>
        public bool FgReb { get; set; }

        /// <summary>
        /// If the ball was actually recovered during rebound (it references offensive attempts otherwise)
        /// </summary>
        public bool Rebounded { get; set; }

        /// <summary>
        /// Id of the player that grabbed the rebound
        /// </summary>
        public string RebounderId { get; set; }

        /// <summary>
        /// Id of the team that grabbed the rebound 
        /// </summary>
        public string TeamId { get; set; }
    }

    public class ShotFeedPossessionEvent : FeedPossessionEvent
    {
        public uint? PbpNbaId { get; set; }

        public string ShooterId { get; set; }

        public double[] Location { get; set; }

        public bool Outcome { get; set; }

        /// <summary>
        /// Distance in Meters
        /// </summary>
        public double Distance { get; set; }

        public bool Assisted { get; set; }

        public string PasserId { get; set; }

        public bool Blocked { get; set; }

        public string BlockerId { get; set; }

        /// <summary>
        /// Null means catch-and-shoot was not determined, which is different from false.
        /// </summary>
        public bool? CatchAndShoot { get; set; }

        public string LoggedShotType { get; set; }

        public string ShotType { get; set; }

        public string LoggedClosestDefDist { get; set; }

        public bool Fouled { get; set; }

        public string LoggedPlayType { get; set; }

        public string ChanceCategory { get; set; }

        public bool OffBallScreen { get; set; }

        /// <summary>
        /// Three carries the shot value as a flag, separate from ShotType and Distance.
        /// </summary>
        public bool Three { get; set; }
    }

    public class TouchFeedPossessionEvent : FeedPossessionEvent
    {
        public string PlayerId { get; set; }

        /// <summary>
        /// Outcomes is an array, so one touch can carry several outcomes, or none when null.
        /// </summary>
        public string[] Outcomes { get; set; }

        public bool LedToShot { get; set; }

        public string StartType { get; set; }

        public string LoggedIndex { get; set; }
    }

    public class TurnoverFeedPossessionEvent : FeedPossessionEvent
    {
        public uint? PbpNbaId { get; set; }

        public string StealerId { get; set; }

        public string TurnedOverId { get; set; }

        public string TeamTo { get; set; }

        /// <summary>
        /// Liveball separates live-ball turnovers from dead-ball ones, the split used in the
        /// defensive report counters.
        /// </summary>
        public bool Liveball { get; set; }
    }
}
